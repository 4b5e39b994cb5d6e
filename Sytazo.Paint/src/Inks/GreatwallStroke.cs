/*
 * Draws a grey Great Wall style stroke by walking the stroke points on each draw. Two draw
 * actions, a plain line and a three-segment wall shape, share PrePoint as the end of the last
 * drawn piece. Every size comes from the constants times the scale: scale 1.5 gives a pen width of
 * 3, a step and wall height of 15, and 36 by 36 drawing attributes. The constructor sets the pen
 * colour and width before the behaviours.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using DrawingAttributes = System.Windows.Ink.DrawingAttributes;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     万里长城笔迹
    /// </summary>
    public sealed class GreatwallStroke : RoadStrokeBase
    {
        private const int LINE_WIDTH = 2;
        private const int ROAD_HEIGHT = 10;
        private const int LINE_STEP = 10;
        private readonly Color color = Color.FromRgb(102, 102, 102);

        public GreatwallStroke([NotNull] StylusPointCollection stylusPoints, double scale = 1d)
            : base(stylusPoints, scale)
        {
            InitialDrawingAttributes(color, LINE_WIDTH * scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = LINE_STEP * Scale;
            RoadHeight = ROAD_HEIGHT * Scale;
            DrawingAttributes.Width = 24d * Scale;
            DrawingAttributes.Height = 24d * Scale;
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            // Line first, then wall; the actions are registered in this order for the base drawing
            // logic.
            DrawActions = new List<Action<DrawingContext, Point>>() { DrawActionLine, DrawActionWall };
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // Reset so each redraw starts with no previous point, instead of joining onto the last
            // point of the previous pass.
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            foreach (var pt in StylusPoints)
            {
                var point = (Point)pt;
                if (CheckPoint(point))
                {
                    DrawPoint(drawingContext, point);
                }
            }
        }

        private void DrawActionLine(DrawingContext drawingContext, Point point)
        {
            // Same filter as DrawCore; a rejected point leaves PrePoint unchanged, so the next
            // accepted point joins the last drawn one.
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

            // Two corner points are derived from the segment and RoadHeight. The three lines run
            // from the previous point through both corners to the current point, forming the wall
            // shape.
            var linePoints = PointExtensions.CalcBothUpPoints(PrePoint, point, RoadHeight);

            drawingContext.DrawLine(Pen, PrePoint, linePoints[0]);
            drawingContext.DrawLine(Pen, linePoints[0], linePoints[1]);
            drawingContext.DrawLine(Pen, linePoints[1], point);
            PrePoint = point;
        }
    }
}
