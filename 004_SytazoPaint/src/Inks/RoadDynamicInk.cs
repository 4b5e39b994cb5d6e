/*
 * Live preview for road-style strokes. Incoming stylus points are resampled into points exactly
 * StepLength apart and fed to a chain of RoadStrokeVisual children. Only the newest short piece is
 * redrawn on each point. AsStatic turns the resampled points into a RoadInk element of the
 * configured stroke type, placed at the corner of their bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

using Sytazo.Linq;

namespace Sytazo.Paint.Inks
{
    public class RoadDynamicInk : DynamicInk
    {
        private const int StepLength = 10;

        private const int RoadHeight = 10;

        /// <summary>
        /// Holds the last resampled point, not the last raw point, so distance left over between
        /// raw points carries forward to the next one.
        /// </summary>
        private Point _prePoint;
        private readonly StylusPointCollection _drawPoints;
        private readonly MagicStrokeInfo _strokeInfo;

        public InkType StrokeType => _strokeInfo.StrokeType;

        /// <summary>
        /// Point count at which the current visual is closed and a new one started, which bounds
        /// the cost of each Redraw.
        /// </summary>
        public int SegmentPointCount { get; set; } = 20;

        public RoadDynamicInk(UIElement adornedElement, BoardState state, MagicStrokeInfo info)
            : base(adornedElement, CreateDrawingAttributes(state))
        {
            _strokeInfo = info;
            _drawPoints = new StylusPointCollection();
            CreateNewVisual();
        }

        protected RoadStrokeVisual CurrentStrokeVisual { get; set; }

        protected void CreateNewVisual()
        {
            CurrentStrokeVisual = new RoadStrokeVisual(_strokeInfo);
            AddVisual(CurrentStrokeVisual);
        }


        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            Points.Add(point);

            // The first point is kept as-is and becomes the starting point of the resampling.
            if (Points.Count < 2)
            {
                _prePoint = (Point)point;
                _drawPoints.Add(point);
                CurrentStrokeVisual.Add(point);
            }
            else
            {
                var vector = Point.Subtract((Point)point, _prePoint);
                var length = vector.Length;

                vector.Normalize();

                // Only whole steps are emitted. Example: _prePoint (0,0) and point (25,0) emit
                // (10,0) and (20,0); _prePoint ends at (20,0), and the remaining 5 counts toward
                // the next point. Each emitted point takes the incoming point's pressure.
                var count = (int)(length / StepLength);

                for (var i = 1; i <= count; i++)
                {
                    var pt = _prePoint + vector * StepLength;
                    var stylusPoint = new StylusPoint(pt.X, pt.Y, point.PressureFactor);

                    // A full visual gets this point as its last one and is redrawn a final time.
                    // The same point then starts the new visual, so adjacent pieces share an end
                    // point and stay joined.
                    if (CurrentStrokeVisual.PointCount == SegmentPointCount)
                    {
                        CurrentStrokeVisual.Add(stylusPoint);
                        CurrentStrokeVisual.Redraw();

                        CreateNewVisual();
                    }

                    _drawPoints.Add(stylusPoint);
                    CurrentStrokeVisual.Add(stylusPoint);
                    
                    CurrentStrokeVisual.Redraw();
                    _prePoint = pt;
                }
            }
        }

        /// <summary>
        /// Points are shifted so the top-left of their margin-expanded bounds becomes the origin,
        /// and that corner becomes the element's Location. The stroke is built through Activator,
        /// so its type must have a public constructor taking a StylusPointCollection.
        /// </summary>
        public override Element AsStatic()
        {
            var topLeftPoint = GetTopLeftPoint();
            var pointCollection =
                _drawPoints.Select(
                    point =>
                        new StylusPoint(point.X - topLeftPoint.X, point.Y - topLeftPoint.Y,
                            point.PressureFactor));
            return new RoadInk((RoadStrokeBase)Activator.CreateInstance(_strokeInfo.Type,
                new StylusPointCollection(pointCollection)), _strokeInfo.StrokeType)
            {
                Location = topLeftPoint
            };
        }

        private Point GetTopLeftPoint()
        {
            var strokeBounds = Rect.Empty;
            _drawPoints.ForEach(x => strokeBounds.Union(x.ToPoint()));

            const int margin = 12;

            strokeBounds = strokeBounds.Expand(margin, margin, margin, margin);

            return strokeBounds.TopLeft;
        }
    }
}
