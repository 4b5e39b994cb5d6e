/*
 * Turns a StylusPointCollection into StrokeNode values for building ink geometry, pairing each
 * point with the one before it. The constructors pick a stylus shape and a pressure converter. The
 * shape is an ellipse from a plain thickness, or the tip from DrawingAttributes. The default
 * converter is used when no settings, or no converter in them, are given. The indexers read node
 * data through GetStrokeNodeData, which scales each point's pressure and caches nodes that are
 * read in order. GetIteratorForNextSegment continues the geometry onto a following batch of
 * points, reusing the same shape operations and converter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Internal.Ink;
using StylusShape = Sytazo.Internal.Ink.StylusShape;
using EllipseStylusShape = Sytazo.Internal.Ink.EllipseStylusShape;
using RectangleStylusShape = Sytazo.Internal.Ink.RectangleStylusShape;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    /// <summary>
    /// Iterates nodes available in <see cref="InkStrokeGeometry"/>.<br/>
    /// <b>Do not write a second for-loop in a for-loop, because this iteration will fail.</b>
    /// </summary>
    public class InkStrokeNodeIterator
    {
        /// <summary>
        /// With only a thickness, the point collection and node cache stay null, so Count is 0 and
        /// every indexer call throws IndexOutOfRangeException.
        /// </summary>
        private InkStrokeNodeIterator(double inkThickness) : this(null)
        {
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(inkThickness));
        }

        public InkStrokeNodeIterator(StylusPointCollection stylusPoints, double inkThickness) : this(null)
        {
            _stylusPoints = stylusPoints;
            int capacity = _stylusPoints.Count;
            // The cache is sized for one entry per point but never below 8, so a 3-point stroke
            // still reserves 8 slots.
            _strokeNodeDataList = new List<StrokeNodeData>(Math.Max(capacity, 8));
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(inkThickness));
        }

        public InkStrokeNodeIterator(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes,
            [CanBeNull] InkStrokeRenderSettings settings = null) : this(settings)
        {
            _stylusPoints = stylusPoints;
            int capacity = _stylusPoints.Count;
            _strokeNodeDataList = new List<StrokeNodeData>(Math.Max(capacity, 8));
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(drawingAttributes));
        }

        /// <summary>
        /// The public constructors chain here so the converter is chosen in one place; null
        /// settings or a null converter fall back to DefaultPressureFactorToScaleConverter.
        /// </summary>
        private InkStrokeNodeIterator(InkStrokeRenderSettings settings = null)
        {
            _pressureFactorToScaleConverter =
                settings?.PressureFactorToScaleConverter ?? new DefaultPressureFactorToScaleConverter();
        }

        private IPressureFactorToScaleConverter PressureFactorToScaleConverter =>
            _pressureFactorToScaleConverter;

        private readonly IPressureFactorToScaleConverter _pressureFactorToScaleConverter;

        // used by GetIteratorForNextSegment
        private InkStrokeNodeIterator(StylusPointCollection stylusPoints, StrokeNodeOperations strokeNodeOperations,
            IPressureFactorToScaleConverter pressureFactorToScaleConverter)
        {
            // Sharing the caller's shape operations and converter keeps the new segment's tip and
            // pressure scaling identical to the previous one.
            _pressureFactorToScaleConverter = pressureFactorToScaleConverter;
            _stylusPoints = stylusPoints;
            _strokeNodeOperations = strokeNodeOperations;
            int capacity = _stylusPoints.Count;
            _strokeNodeDataList = new List<StrokeNodeData>(Math.Max(capacity, 8));
        }
        
        [CanBeNull]
        private InkStrokeRenderSettings InkStrokeRenderSettings => _inkStrokeRenderSettings;
        private readonly InkStrokeRenderSettings _inkStrokeRenderSettings;
        
        private readonly List<StrokeNodeData> _strokeNodeDataList;
        private readonly StylusPointCollection _stylusPoints;
        private readonly StrokeNodeOperations _strokeNodeOperations;
        
        /// <summary>
        /// Gets the count of nodes.
        /// </summary>
        public int Count => _stylusPoints == null ? 0 : _stylusPoints.Count;

        /// <summary>
        /// The previous node defaults to the one just before; index 0 gets -1, meaning no
        /// predecessor.
        /// </summary>
        internal StrokeNode this[int index] =>
            this[index, index == 0 ? -1 : index - 1];

        internal StrokeNode this[int index, int previousIndex]
        {
            get
            {
                // Valid calls need -1 <= previousIndex < index < Count, so a node can only pair
                // with an earlier point.
                if (_stylusPoints == null
                    || index < 0
                    || index >= _stylusPoints.Count
                    || previousIndex < -1
                    || previousIndex >= index)
                    throw new IndexOutOfRangeException();

                // The node's index is previousIndex + 1, a missing predecessor is passed as
                // StrokeNodeData.Empty, and the last point in the collection is flagged as the
                // stroke's end.
                return new StrokeNode(_strokeNodeOperations,
                    previousIndex + 1,
                    GetStrokeNodeData(index),
                    previousIndex == -1 ? StrokeNodeData.Empty : GetStrokeNodeData(previousIndex),
                    index == _stylusPoints.Count - 1);
            }
        }

        public static InkStrokeNodeIterator GetIterator(double inkThickness)
        {
            return new InkStrokeNodeIterator(inkThickness);
        }

        public static InkStrokeNodeIterator GetIterator(StylusPointCollection stylusPoints, double inkThickness)
        {
            return new InkStrokeNodeIterator(stylusPoints, inkThickness);
        }

        /// <summary>
        /// Gets a new iterator for <paramref name="stylusPoints"/>, with a previous point equal to the last point
        /// of the current iterator, so that the output geometry is continuous with the current iterator.
        /// </summary>
        public InkStrokeNodeIterator GetIteratorForNextSegment(StylusPointCollection stylusPoints)
        {
            // The passed collection is modified in place, and the seam point is inserted only when
            // both this iterator and the new batch have points.
            if (_stylusPoints != null && _stylusPoints.Count > 0 && stylusPoints.Count > 0)
            {
                // StylusPoint is a struct, so p is a copy of the new batch's first point that
                // keeps its other values while taking the position and pressure of this iterator's
                // last point.
                StylusPoint p = stylusPoints[0];
                StylusPoint lastP = _stylusPoints[_stylusPoints.Count - 1];
                p.X = lastP.X;
                p.Y = lastP.Y;
                p.PressureFactor = lastP.PressureFactor;
                // After the insert, the seam point is node 0 of the new iterator and every
                // original point shifts up by one, so its first segment starts exactly where this
                // one ended.
                stylusPoints.Insert(0, p);
            }

            return new InkStrokeNodeIterator(stylusPoints, _strokeNodeOperations, _pressureFactorToScaleConverter);
        }

        private StrokeNodeData GetStrokeNodeData(int n)
        {
            StrokeNodeData strokeNodeData;
            // Indexes already cached are read back without converting the pressure again.
            if (n < _strokeNodeDataList.Count)
            {
                strokeNodeData = _strokeNodeDataList[n];
            }
            else
            {
                var stylusPoint = _stylusPoints[n];
                strokeNodeData = new StrokeNodeData((Point)stylusPoint,
                    GetNormalizedPressureFactor(stylusPoint.PressureFactor));
                // A node is cached only when it is the next one in sequence; a read that skips
                // ahead is computed but not stored, so reading 0, 1, 2 fills the cache while
                // reading 5 first leaves it empty.
                if (n == _strokeNodeDataList.Count)
                    _strokeNodeDataList.Add(strokeNodeData);
            }

            return strokeNodeData;
        }

        private float GetNormalizedPressureFactor(float stylusPointPressureFactor)
        {
            return PressureFactorToScaleConverter.PressureFactorToScalePressureFactor(stylusPointPressureFactor);
        }

        private static StylusShape GetStylusShape(double inkThickness)
        {
            return new EllipseStylusShape(inkThickness, inkThickness, 0);
        }

        private static StylusShape GetStylusShape(DrawingAttributes drawingAttribute)
        {
            StylusShape stylusShape;
            // Only a Rectangle tip gives a rectangular shape; any other tip value becomes an
            // unrotated ellipse of the same width and height.
            if (drawingAttribute.StylusTip == StylusTip.Rectangle)
                stylusShape = new RectangleStylusShape(drawingAttribute.Width, drawingAttribute.Height);
            else
                stylusShape = new EllipseStylusShape(drawingAttribute.Width, drawingAttribute.Height, 0.0);
            // The tip transform is applied to whichever shape was chosen.
            stylusShape.Transform = drawingAttribute.StylusTipTransform;
            return stylusShape;
        }
    }
}
