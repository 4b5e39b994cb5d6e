/*
 * Draws a blue river line with short ticks. Each segment draws the main line, plus a half-width
 * tick RoadHeight long at the segment's end point, placed by PointExtensions.CalcEndVerticalPoint.
 * The side the ticks go to is decided once, from the first segment at least half a step long, and
 * is kept in static fields. That makes the choice shared by every RiverStroke instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    public sealed class RiverStroke : RoadStrokeBase
    {
        private Pen _smallPen;

        /// <summary>
        /// Static; true when the deciding segment moved toward smaller X, which flips the sign of
        /// the tick height.
        /// </summary>
        private static bool _isDown;

        private const int StrokeThinkness = 4;

        private const int RiverHeight = 10;

        private const int RiverStepLength = 10;

        private readonly Color _color = Color.FromRgb(0x48, 0xd2, 0xff);

        /// <summary>
        /// Public and static: once true, CheckDirection no longer changes _isDown, and nothing in
        /// this class sets it back to false.
        /// </summary>
        public static bool IsDirectionInit;

        public RiverStroke([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
            InitialDrawingAttributes(_color, StrokeThinkness);
            InitialDrawBehaviors();
        }

        /// <summary>
        /// Runs from the constructor. The base call must come first because _smallPen reuses the
        /// Brush it creates, at half the width (2 for this stroke).
        /// </summary>
        protected override void InitialDrawingAttributes(Color color, double width)
        {
            base.InitialDrawingAttributes(color, width);
            _smallPen = new Pen(Brush, width / 2);
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = RiverStepLength;
            RoadHeight = RiverHeight;

            DrawingAttributes.Width = 24;
            DrawingAttributes.Height = 24;

            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            DrawActions = new List<Action<DrawingContext, Point>>
            {
                DrawAction
            };

            StepAmount = DrawActions.Count;
        }

        /// <summary>
        /// Compares against PrePoint before DrawPoint moves it forward. Example: PrePoint (0,0) and
        /// point (-6,0) give length 6, not below StepLength / 2 = 5, so _isDown becomes true. A
        /// length of 4 would leave the direction undecided until a later point.
        /// </summary>
        private void CheckDirection(Point point)
        {
            if (IsDirectionInit)
            {
                return;
            }

            var vector = Point.Subtract(point, PrePoint);

            if (vector.Length < StepLength / 2d)
            {
                return;
            }

            _isDown = vector.X < 0;
            IsDirectionInit = true;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            foreach (StylusPoint stylusPoint in StylusPoints)
            {
                var pt = (Point)stylusPoint;

                if (!CheckPoint(pt))
                {
                    continue;
                }

                CheckDirection(pt);
                DrawPoint(drawingContext, pt);
            }
        }

        private void DrawAction(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            var height = _isDown ? -RoadHeight : RoadHeight;
            var pt = PointExtensions.CalcEndVerticalPoint(PrePoint, point, height);

            // The tick is drawn before the main line, so the thicker line lies on top where they
            // meet.
            drawingContext.DrawLine(_smallPen, point, pt);
            drawingContext.DrawLine(Pen, PrePoint, point);

            PrePoint = point;
        }
    }
}
