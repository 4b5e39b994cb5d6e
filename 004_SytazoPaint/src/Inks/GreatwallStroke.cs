/*
 * Draws a gray wall-like road by running the stroke's points through RoadStrokeBase's action cycle
 * with two actions that take turns. One draws a straight segment, and the next draws the segment
 * as a raised outline through two points from PointExtensions.CalcBothUpPoints. The first point of
 * each pass only seeds PrePoint, and each action moves PrePoint forward so the next segment starts
 * where this one ended.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    public sealed class GreatwallStroke : RoadStrokeBase
    {
        private const int StrokeThinkness = 2;

        private const int WallHeight = 10;

        private const int WallStepLength = 10;

        private readonly Color _color = Color.FromRgb(0x66, 0x66, 0x66);

        public GreatwallStroke([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
            InitialDrawingAttributes(_color, StrokeThinkness);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = WallStepLength;
            RoadHeight = WallHeight;

            DrawingAttributes.Width = 24;
            DrawingAttributes.Height = 24;

            // Negative infinity marks "no previous point"; CheckPoint replaces it with the first
            // real point.
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            // The order matters: index 0 runs on the first drawn segment, so the wall alternates
            // flat line, raised outline, flat line, raised outline along the stroke.
            DrawActions = new List<Action<DrawingContext, Point>>
            {
                DrawActionLine,
                DrawActionWall
            };

            StepAmount = DrawActions.Count;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // Reset on every draw, so a redraw restarts the cycle from the first point instead of
            // linking to where the last pass ended.
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            foreach (StylusPoint stylusPoint in StylusPoints)
            {
                var pt = (Point) stylusPoint;

                if (!CheckPoint(pt))
                {
                    continue;
                }

                DrawPoint(drawingContext, pt);
            }
        }

        private void DrawActionLine(DrawingContext drawingContext, Point point)
        {
            // DrawCore has already checked the point, so here CheckPoint passes unless the point
            // itself is at negative infinity.
            if (!CheckPoint(point))
            {
                return;
            }

            drawingContext.DrawLine(Pen, PrePoint, point);
            PrePoint = point;
        }

        private void DrawActionWall(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            // The three lines go PrePoint → pts[0] → pts[1] → point, an open outline raised by
            // RoadHeight.
            var pts = PointExtensions.CalcBothUpPoints(PrePoint, point, RoadHeight);

            drawingContext.DrawLine(Pen, PrePoint, pts[0]);
            drawingContext.DrawLine(Pen, pts[0], pts[1]);
            drawingContext.DrawLine(Pen, pts[1], point);

            PrePoint = point;
        }
    }
}
