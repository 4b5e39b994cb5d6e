/*
 * Renders a magic road stroke live while it is drawn and turns it into a static RoadInk at the
 * end. Incoming points are resampled to a fixed spacing of SEGMENT_DISTANCE times the scale. The
 * resampled points go both into a full collection and into a chain of RoadStrokeVisual pieces of
 * at most SegmentPointCount points, each redrawn as it grows. AsStatic rebuilds a single stroke of
 * the configured type from the full collection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Inks
{
    public class RoadDynamicInk : DynamicInk
    {
        private const int SEGMENT_DISTANCE = 10;
        private const double BOUND_INIT = 10d;
        private Point previousPoint;
        private readonly StylusPointCollection stylusPointCollection;
        private readonly MagicStrokeInfo magicStrokeInfo;

        public InkType StrokeType => magicStrokeInfo.StrokeType;
        public int SegmentPointCount { get; set; } = 20;

        public RoadDynamicInk(UIElement adornedElement, InkBoardSettings state, MagicStrokeInfo info)
            : base(
                adornedElement,
                CreateDrawingAttributes(state))
        {
            magicStrokeInfo = info;
            stylusPointCollection = new StylusPointCollection();
            CreateNewVisual();
        }

        protected RoadStrokeVisual CurrentStrokeVisual { get; set; }

        protected void CreateNewVisual()
        {
            CurrentStrokeVisual = new RoadStrokeVisual(magicStrokeInfo);
            AddVisual(CurrentStrokeVisual);
        }

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            Points.Add(point);
            if (Points.Count < 2)
            {
                // The first point is kept as is and becomes the starting point for resampling.
                previousPoint = (Point)point;
                stylusPointCollection.Add(point);
                CurrentStrokeVisual.Add(point);
            }
            else
            {
                var strokeVector = (Point)point - previousPoint;
                var strokeDistance = strokeVector.Length;
                strokeVector.Normalize();
                var segmentDist = SEGMENT_DISTANCE * magicStrokeInfo.Scale;
                // Only whole steps are taken; the remainder carries over because the next move is
                // measured from the last resampled point. Scale 1, previous (0, 0), new (25, 0):
                // distance 25 gives two points, (10, 0) and (20, 0), and the next move is measured
                // from (20, 0). A move shorter than one step adds nothing.
                var segmentCount = (int)(strokeDistance / segmentDist);
                for (var i = 1; i <= segmentCount; i++)
                {
                    var p = previousPoint + strokeVector * segmentDist;
                    // Resampled points take the pressure of the incoming point.
                    var stylusPoint = new StylusPoint(p.X, p.Y, point.PressureFactor);

                    // When a piece is full, the new point is also added to it before a new piece
                    // starts. Neighbouring pieces thus share an end point and the road stays
                    // joined.
                    if (CurrentStrokeVisual.PointCount == SegmentPointCount)
                    {
                        CurrentStrokeVisual.Add(stylusPoint);
                        CurrentStrokeVisual.Redraw();
                        CreateNewVisual();
                    }

                    stylusPointCollection.Add(stylusPoint);
                    CurrentStrokeVisual.Add(stylusPoint);
                    // Only the current piece is redrawn, so the cost per point does not grow with
                    // the stroke length.
                    CurrentStrokeVisual.Redraw();
                    previousPoint = p;
                }
            }

            base.OnAppendPoint(point, isLastPoint);
        }

        public override Element AsStatic()
        {
            var topLeft = GetTopLeftPoint();

            // Points are shifted so the top-left corner becomes the origin, and the ink is placed
            // back at that corner through Location.
            var newStylusCollection = new StylusPointCollection(stylusPointCollection.Select(point => new StylusPoint(point.X - topLeft.X, point.Y - topLeft.Y, point.PressureFactor)));
            // The configured stroke type must have a constructor that takes the points and a
            // scale.
            var stroke = (RoadStrokeBase)Activator.CreateInstance(magicStrokeInfo.Type, newStylusCollection, magicStrokeInfo.Scale);
            stroke.StrokePointDetailsList = StrokePointDetailsList;

            return new RoadInk(stroke, magicStrokeInfo.StrokeType) { Location = topLeft };
        }

        private Point GetTopLeftPoint()
        {
            var strokeBounds = Rect.Empty;
            stylusPointCollection.ForEach(x => strokeBounds.Union(x.ToPoint()));

            // A margin of 12 units times the scale is passed to Expand for every side; only the
            // resulting top-left corner is used.
            var bound = 12d * magicStrokeInfo.Scale;
            return strokeBounds.Expand(bound, bound, bound, bound).TopLeft;
        }
    }
}
