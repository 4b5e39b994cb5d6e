/*
 * Draws a blue river stroke: a line between consecutive accepted points plus, at each point, a
 * thinner perpendicular tick RoadHeight long on one side. CheckDirection chooses that side once
 * and keeps it in static fields. The choice is therefore shared by every RiverStroke, and since
 * nothing in this class resets IsDirectionInit, it stays fixed after the first decision.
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
    /// 河流笔迹
    /// </summary>
    public sealed class RiverStroke : RoadStrokeBase
    {
        private readonly Color color = Color.FromRgb(72, 210, 255);
        private Pen backNewPen;
        private static bool isLeftSide;

        private const int LINE_WIDTH = 4;
        private const int ROAD_HEIGHT = 10;
        private const int LINE_STEP = 10;
        public static bool IsDirectionInit;

        public RiverStroke([NotNull] StylusPointCollection stylusPoints, double scale = 1d)
            : base(stylusPoints, scale)
        {
            // Set here before InitialDrawingAttributes reads it for the line width.
            Scale = scale;
            InitialDrawingAttributes(color, LINE_WIDTH * Scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawingAttributes(Color color, double width)
        {
            base.InitialDrawingAttributes(color, width);

            // Built from the Brush after the base call, with half the line width: 4 at scale 1
            // gives 2.
            backNewPen = new Pen(Brush, width / 2);
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = LINE_STEP * Scale;
            RoadHeight = ROAD_HEIGHT * Scale;
            DrawingAttributes.Width = 24d * Scale;
            DrawingAttributes.Height = 24d * Scale;
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            DrawActions = new List<Action<DrawingContext, Point>> { DrawAction };
        }

        private void CheckDirection(Point point)
        {
            if (IsDirectionInit)
            {
                return;
            }

            var vec = Point.Subtract(point, PrePoint);
            // Moves shorter than half a step are ignored so a tiny first jitter does not fix the
            // side. With StepLength 10, a move of (3, 0) is skipped, while a move of (-8, 1),
            // length about 8.06, selects the left side.
            if (vec.Length < StepLength / 2)
            {
                return;
            }

            isLeftSide = vec.X < 0;
            IsDirectionInit = true;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            foreach (var pt in StylusPoints)
            {
                var point = (Point)pt;
                if (CheckPoint(point))
                {
                    CheckDirection(point);
                    DrawPoint(drawingContext, point);
                }
            }
        }

        private void DrawAction(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            // A negative height puts the tick on the other side of the segment.
            var roadHeight = isLeftSide ? -RoadHeight : RoadHeight;
            var endSidePoint = PointExtensions.CalcEndVerticalPoint(PrePoint, point, roadHeight);
            // The tick is drawn before the main line so the line is painted over it.
            drawingContext.DrawLine(backNewPen, point, endSidePoint);
            drawingContext.DrawLine(Pen, PrePoint, point);
            PrePoint = point;
        }
    }
}
