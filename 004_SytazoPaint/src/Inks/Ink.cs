/*
 * A slide element that wraps a WPF Stroke and lets it be moved, scaled and rotated through Bounds
 * and Rotation. Setting InnerStroke clones the stroke as the untransformed original and measures
 * its bounds; each committed transform rebuilds the points from that clone, so transforms do not
 * compound. During an interactive transform, changes only set the element's render Transform and
 * keep transient bounds and rotation, which TransformCompleted then writes into the points. Saving
 * goes through StrokeBase, and loading looks the saved type tag up in StrokeTypes to recreate the
 * matching stroke class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Rect = System.Windows.Rect;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     笔迹。
    /// </summary>
    [DebuggerDisplay("points = {InnerStroke.StylusPoints.Count}, id = {GetHashCode()}")]
    [Transform(PermittedTransforms.FreeTransform)]
    public class Ink : Element, ISavable<InkSaveInfo>, ITransformSensitive, ITransformedBounds
    {
        /// <summary>
        ///     构造。
        /// </summary>
        [UsedImplicitly]
        private Ink()
        {
        }

        /// <summary>
        ///     笔迹构造函数。
        /// </summary>
        /// <param name="stroke">点集合</param>
        public Ink(StrokeBase stroke)
            : this((Stroke) stroke)
        {
        }

        /// <summary>
        ///     创建实例。
        /// </summary>
        public static Ink Make(Color color, double thickness, Point[] points)
        {
            // Points get default pressure; color and thickness go through the property setters,
            // which write the stroke's DrawingAttributes.
            return new Ink(new Stroke(new StylusPointCollection(points.Select(p => new StylusPoint(p.X, p.Y)))))
            {
                ForegroundColor = color,
                Thickness = thickness
            };
        }

        /// <summary>
        ///     构造。
        /// </summary>
        /// <param name="stroke"></param>
        internal Ink(Stroke stroke)
        {
            Name = "笔迹";
            InnerStroke = stroke;
        }

        /// <summary>
        ///     获取或设置内部笔迹。
        /// </summary>
        public Stroke InnerStroke
        {
            get { return _innerStroke; }
            // Old handlers are detached first so a replaced stroke no longer repaints this
            // element. The clone taken here is the base every InstantlyTransform call starts from,
            // and bounds and rotation are reset to match it.
            private set
            {
                if (_innerStroke != null)
                {
                    InnerStroke.Invalidated -= InnerStroke_Invalidated;
                    InnerStroke.StylusPointsChanged -= InnerStroke_StylusPointsChanged;
                }

                _innerStroke = value;
                InnerStroke.Invalidated += InnerStroke_Invalidated;
                InnerStroke.StylusPointsChanged += InnerStroke_StylusPointsChanged;
                _originalStroke = _innerStroke.Clone();
                UpdateBoundsAndRotation();
            }
        }

        /// <summary>
        ///     获取或设置是否对笔迹进行约束（例如，圆和矩形）。
        /// </summary>
        public bool IsConstrain { get; set; }


        /// <summary>
        ///     获取或设置是否启用贝塞尔曲线插值。
        /// </summary>
        public bool IsBezierInterpolationEnabled { get; set; }

        /// <summary>
        ///     获取笔迹的所有点。
        /// </summary>
        public IEnumerable<Point> Points => InnerStroke.StylusPoints.Select(x => x.ToPoint());

        public override Rect Bounds
        {
            get { return _isTransforming ? _transformingBounds : _bounds; }
            set
            {
                var oldBounds = _bounds;

                // Null only for an Ink made by the parameterless constructor that has not yet been
                // given a stroke.
                if (InnerStroke == null)
                    return;

                if (_isTransforming)
                {
                    LazylyTransform(value, Rotation);
                }
                else
                {
                    InstantlyTransform(value, Rotation);
                }

                OnBoundsChanged(oldBounds, value);
            }
        }

        public override double Rotation
        {
            get { return _isTransforming ? _transformingRotation : _rotation; }
            set
            {
                // Rotation is absolute, in degrees; unlike Bounds, this setter does not call
                // OnBoundsChanged.
                if (InnerStroke == null)
                    return;

                if (_isTransforming)
                {
                    LazylyTransform(Bounds, value);
                }
                else
                {
                    InstantlyTransform(Bounds, value);
                }
            }
        }

        public override Point Location
        {
            get { return Bounds.Location; }
            set
            {
                if (InnerStroke == null)
                    return;

                // Only the position changes; width and height are kept and the move goes through
                // the Bounds setter.
                var r = Bounds;
                r.X = value.X;
                r.Y = value.Y;
                Bounds = r;
            }
        }

        protected override Size Size
        {
            get { return Bounds.Size; }
            set
            {
                if (InnerStroke == null)
                    return;

                var r = Bounds;
                r.Width = value.Width;
                r.Height = value.Height;
                Bounds = r;
            }
        }

        /// <summary>
        /// The extent of the stroke's actual points. After a rotation it differs from Bounds, which
        /// stays the unrotated box, and during an interactive transform it still reflects the
        /// committed points.
        /// </summary>
        public Rect TransformedBounds => InnerStroke.StylusPoints.Select(x => x.ToPoint()).UnionRect();

        /// <summary>
        ///     获取或设置笔迹颜色。
        /// </summary>
        public Color ForegroundColor
        {
            get { return InnerStroke.DrawingAttributes.Color; }
            set
            {
                // Strokes that implement IForegroundColor set their color through it; other
                // strokes take it in their DrawingAttributes.
                if (InnerStroke is IForegroundColor)
                {
                    (InnerStroke as IForegroundColor).ForegroundColor = value;
                }
                else
                {
                    InnerStroke.DrawingAttributes.Color = value;
                }

                this.InvalidateVisual();
            }
        }

        /// <summary>
        ///     获取或设置笔迹粗细。
        /// </summary>
        public double Thickness
        {
            get { return InnerStroke.DrawingAttributes.Width; }
            set
            {
                InnerStroke.DrawingAttributes.Width = value;
                InnerStroke.DrawingAttributes.Height = value;
                this.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The Bezier path builds its own geometry and pen, using only the color and thickness
            // from the stroke's attributes.
            if (IsBezierInterpolationEnabled)
            {
                DrawBezierStroke(drawingContext);
            }
            else
            {
                DrawStroke(drawingContext);
            }
        }

        /// <summary>
        ///     绘制笔迹。
        /// </summary>
        private void DrawStroke(DrawingContext drawingContext)
        {
            InnerStroke.Draw(drawingContext);
        }

        /// <summary>
        ///     绘制贝塞尔曲线。
        /// </summary>
        private void DrawBezierStroke(DrawingContext drawingContext)
        {
            if (!InnerStroke.StylusPoints.Any())
                return;

            // Smooths the polyline by ending each curve at the midpoint of two consecutive points,
            // with the previous midpoint and the previous point as control points. For
            // (0,0),(10,0),(20,10): the first curve ends at (5,0) with both controls at (0,0), the
            // second has controls (5,0) and (10,0) and ends at (15,5), and a final line reaches
            // (20,10).
            var points = Points.ToArray();
            var count = points.Count();

            var pathFigure = new PathFigure();
            var start = points.First();
            pathFigure.StartPoint = start;

            var prev = start;
            var prevPrev = start;
            var tmpPoint = new Point();

            for (var i = 1; i < count; i++)
            {
                // Points within 1E-6 of the previous kept point are skipped, but a repeated last
                // point still gets the closing line.
                if (Math.Abs(prev.X - points[i].X) < 1E-6 && Math.Abs(prev.Y - points[i].Y) < 1E-6)
                {
                    if (i == count - 1)
                    {
                        pathFigure.Segments.Add(new LineSegment(points[i], true));
                        break;
                    }

                    continue;
                }

                // Point is a struct, so reusing tmpPoint does not alter the copies already stored
                // in prevPrev or in the segment.
                tmpPoint.X = (prev.X + points[i].X) / 2;
                tmpPoint.Y = (prev.Y + points[i].Y) / 2;

                var bezierSegment = new BezierSegment(prevPrev, prev, tmpPoint, true);
                bezierSegment.IsSmoothJoin = true;
                pathFigure.Segments.Add(bezierSegment);

                prev = points[i];
                prevPrev = tmpPoint;

                if (i == count - 1)
                    pathFigure.Segments.Add(new LineSegment(prev, true));
            }

            var pathGeometry = new PathGeometry(new PathFigureCollection {pathFigure});
            var pen = new Pen
            {
                Brush = new SolidColorBrush(ForegroundColor),
                Thickness = Thickness,
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            pen.Freeze();

            drawingContext.DrawGeometry(null, pen, pathGeometry);
        }

        /// <summary>
        /// _bounds and _rotation are the committed state baked into the points, the transforming
        /// pair holds what is shown during an interactive transform, and _originalStroke with
        /// _originalBounds is the untransformed base.
        /// </summary>
        private Rect _bounds, _transformingBounds;
        private Stroke _innerStroke, _originalStroke;
        private Rect _originalBounds;
        private double _rotation, _transformingRotation;
        private bool _isTransforming;

        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {
            _transformingBounds = _bounds;
            _transformingRotation = _rotation;
            _isTransforming = true;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {

        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {
            // The flag is cleared first so the getters return committed values once the transient
            // state is written into the points. The render Transform is reset because the points
            // now carry the change.
            _isTransforming = false;

            InstantlyTransform(_transformingBounds, _transformingRotation);
            Transform = Matrix.Identity;

            _transformingBounds = _bounds;
            _transformingRotation = _rotation;
        }

        private Matrix GetDeltaTransform(Rect newBounds, Rect oldBounds)
        {
            // new Matrix() is the identity. Scaling and then translating maps oldBounds onto
            // newBounds: old (10,10,20,20) to new (0,0,40,40) gives scale 2 and offset -20, which
            // sends (10,10) to (0,0). A NaN ratio, from old and new sizes both zero, becomes 1.
            var transform = new Matrix();
            var scaleX = newBounds.Width / oldBounds.Width;
            if (double.IsNaN(scaleX))
                scaleX = 1;
            var scaleY = newBounds.Height / oldBounds.Height;
            if (double.IsNaN(scaleY))
                scaleY = 1;
            transform.Scale(scaleX, scaleY);
            transform.Translate(newBounds.X - oldBounds.X * scaleX, newBounds.Y - oldBounds.Y * scaleY);

            return transform;
        }

        private void InstantlyTransform(Rect bounds, double rotation)
        {
            // An absolute transform from the original bounds, with the rotation applied about the
            // new bounds' center after scaling. Restoring a clone of the original points first
            // keeps repeated calls from compounding, and passing false leaves the stylus tip shape
            // unchanged.
            var transform = GetDeltaTransform(bounds, _originalBounds);
            var rotationCenter = bounds.Center();
            transform.RotateAt(rotation, rotationCenter.X, rotationCenter.Y);

            InnerStroke.StylusPoints = _originalStroke.StylusPoints.Clone();
            InnerStroke.Transform(transform, false);

            _bounds = bounds;
            _rotation = rotation;
        }

        private void LazylyTransform(Rect bounds, double rotation)
        {
            // Relative to the committed bounds and rotation, because the points still hold that
            // state; only the element's render Transform changes.
            var transform = GetDeltaTransform(bounds, _bounds);

            var rotationCenter = bounds.Center();
            var deltaRotation = rotation - _rotation;
            transform.RotateAt(deltaRotation, rotationCenter.X, rotationCenter.Y);

            Transform = transform;

            _transformingBounds = bounds;
            _transformingRotation = rotation;
        }

        private void InnerStroke_Invalidated(object sender, EventArgs e)
        {
            this.InvalidateVisual();
        }

        private void InnerStroke_StylusPointsChanged(object sender, EventArgs e)
        {
        }

        private void UpdateBoundsAndRotation()
        {
            _originalBounds = _originalStroke.StylusPoints.Select(x => x.ToPoint()).UnionRect();

            _bounds = _originalBounds;
            _transformingBounds = _bounds;
            _rotation = 0;
            _transformingRotation = _rotation;
        }

        /// <summary>
        /// Maps save type tags to assembly-qualified type names. The keys are the tags stroke
        /// classes write with SetType, as CombinedStroke does.
        /// </summary>
        static readonly Dictionary<string, string> StrokeTypes = new Dictionary<string, string>();

        static Ink()
        {
            StrokeTypes.Add("HardPenStroke", typeof(HardPenStroke).AssemblyQualifiedName);
            StrokeTypes.Add("CombinedStroke", typeof(CombinedStroke).AssemblyQualifiedName);
        }

        public InkSaveInfo GetSaveInfo()
        {
            // A plain Stroke, such as one built by Make, is saved as null.
            if (InnerStroke is StrokeBase stroke)
                return stroke.GetInkSaveInfo();

            return null;
        }

        public void SetSaveInfo(InkSaveInfo saveInfo)
        {
            // An unknown tag or a type that cannot be resolved returns quietly, leaving the
            // current stroke in place.
            if (!StrokeTypes.TryGetValue(saveInfo.Type, out var strokeType))
                return;

            var type = Type.GetType(strokeType);
            if (type == null)
                return;

            // Compiles an expression that calls the type's parameterless constructor. The restored
            // stroke is assigned through InnerStroke, so the original clone, bounds and event
            // handlers are rebuilt from the loaded points.
            var stroke = System.Linq.Expressions.Expression.Lambda<Func<StrokeBase>>(System.Linq.Expressions.Expression.New(type)).Compile().Invoke();
            if (stroke != null)
            {
                stroke.SetInkSaveInfo(saveInfo);
                InnerStroke = stroke;
                this.InvalidateVisual();
            }
        }
    }
}
