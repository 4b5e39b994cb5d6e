/*
 * Draws a railway stroke as a band RoadHeight wide around the stroke path, built from
 * quadrilaterals between consecutive points. frontLeft and frontRight hold the band's side points
 * at the last drawn point, and PrePoint holds that point; every draw action reads and advances all
 * three. DrawCore resets them and seeds the side points from the first accepted point. The action
 * list registers two front pieces, white-filled with grey rails along both sides, and two back
 * pieces filled solid with the stroke brush.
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
    /// 铁路笔迹
    /// </summary>
    public sealed class RailwayStroke : RoadStrokeBase
    {
        private readonly Color color = Color.FromRgb(102, 102, 102);
        private readonly Color backgroundColor = Color.FromRgb(255, 255, 255);
        /// <summary>
        /// Side points of the band at PrePoint; they are only valid once isPreSidePointInit is
        /// true.
        /// </summary>
        private Point frontLeft;
        private Point frontRight;
        private bool isPreSidePointInit;

        private const int LINE_WIDTH = 2;
        private const int ROAD_HEIGHT = 10;
        private const int LINE_STEP = 10;
        private readonly Brush backgroundBrush;
        private readonly Pen backgroundPen;

        public RailwayStroke([NotNull] StylusPointCollection stylusPoints, double scale = 1d)
            : base(stylusPoints, scale)
        {
            backgroundBrush = new SolidColorBrush(backgroundColor);
            // Thin outline in the background colour, 1 unit wide at scale 1, drawn around each
            // white piece.
            backgroundPen = new Pen(backgroundBrush, 1d * scale);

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
            // Two front pieces, then two back pieces, registered in this order for the base
            // drawing logic.
            DrawActions = new List<Action<DrawingContext, Point>>
                          {
                              DrawActionFront, 
                              DrawActionFront,
                              DrawActionBack,
                              DrawActionBack,  
                          };
        }
        
        private void EnsurePreSidePoints(Point pt)
        {
            if (isPreSidePointInit)
            {
                return;
            }

            // Half of RoadHeight goes on each side, 5 at scale 1, so the band is RoadHeight wide.
            // The argument order and result indices are reversed compared with the draw actions.
            var points = PointExtensions.CalcEndSidePoints(pt, PrePoint, RoadHeight / 2);
            frontLeft = points[1];
            frontRight = points[0];
            isPreSidePointInit = true;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            // Cleared together with PrePoint, so every redraw seeds fresh side points instead of
            // reusing those left at the end of the previous pass.
            isPreSidePointInit = false;
            foreach (var pt in StylusPoints)
            {
                var point = (Point)pt;
                if (CheckPoint(point))
                {
                    EnsurePreSidePoints(point);
                    DrawPoint(drawingContext, point);
                }
            }
        }

        private void DrawActionFront(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            // New side points at the current point. The quadrilateral runs from the old left side
            // point to the new left, across to the new right and back to the old right.
            var sidePoints = PointExtensions.CalcEndSidePoints(PrePoint, point, RoadHeight / 2);
            var backgroundPath = PointExtensions.GeneratePathGeometry(frontLeft, sidePoints[0], sidePoints[1], frontRight);

            // The white fill is drawn before the rails so the rail lines stay on top of it.
            drawingContext.DrawGeometry(backgroundBrush, backgroundPen, backgroundPath);
            drawingContext.DrawLine(Pen, frontLeft, sidePoints[0]);
            drawingContext.DrawLine(Pen, frontRight, sidePoints[1]);
            // The new side points become the start of the next piece, keeping consecutive pieces
            // joined without gaps.
            frontLeft = sidePoints[0];
            frontRight = sidePoints[1];
            PrePoint = point;
        }

        private void DrawActionBack(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            var sidePoints = PointExtensions.CalcEndSidePoints(PrePoint, point, RoadHeight / 2);
            var backgroundPath = PointExtensions.GeneratePathGeometry(frontLeft, sidePoints[0], sidePoints[1], frontRight);

            // Fill and outline both use the stroke's own brush and pen, making a solid piece; no
            // separate rails are drawn here.
            drawingContext.DrawGeometry(Brush, Pen, backgroundPath);
            PrePoint = point;
            frontLeft = sidePoints[0];
            frontRight = sidePoints[1];
        }
    }
}
