/*
 * Draws a railway-style road as a band RoadHeight wide, made of quadrilaterals filled between the
 * side points of consecutive stroke points. The action cycle draws two white segments outlined
 * with gray rails, then two solid gray segments, and repeats. The side points of the previous
 * segment are kept in _prePointUp and _prePointDown so each quadrilateral joins the last one. They
 * are seeded once per draw pass from the first segment.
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
    public sealed class RailwayStroke : RoadStrokeBase
    {
        private Point _prePointUp;
        private Point _prePointDown;
        /// <summary>
        /// Set once the side points at the start of the current pass have been computed; DrawCore
        /// clears it.
        /// </summary>
        private bool _isPreInitial;

        private const int StrokeThinkness = 2;

        private const int RailwayHeight = 10;

        private const int RailwayStepLength = 10;

        /// <summary>
        /// The white brush and its 1-wide pen fill the light segments; the base class's gray Brush
        /// and Pen draw the rails and the dark segments.
        /// </summary>
        private readonly Brush _frontBrush;
        private readonly Pen _frontPen;

        private readonly Color _backColor = Color.FromRgb(0x66, 0x66, 0x66);
        private readonly Color _frontColor = Color.FromRgb(0xFF, 0xFF, 0xFF);

        public RailwayStroke([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
            _frontBrush = new SolidColorBrush(_frontColor);
            _frontPen = new Pen(_frontBrush, 1);

            InitialDrawingAttributes(_backColor, StrokeThinkness);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = RailwayStepLength;
            RoadHeight = RailwayHeight;

            DrawingAttributes.Width = 24;
            DrawingAttributes.Height = 24;

            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            DrawActions = new List<Action<DrawingContext, Point>>
            {
                DrawActionFront,
                DrawActionFront,
                DrawActionBack,
                DrawActionBack
            };

            StepAmount = DrawActions.Count;
        }

        /// <summary>
        /// Takes effect for the second point of a pass, when PrePoint still holds the first point.
        /// It derives the starting side points at half the road height, 5 units to either side. The
        /// segment is passed reversed (pt, PrePoint), and the two results are stored in swapped
        /// order.
        /// </summary>
        private void EnsurePreSidePoints(Point pt)
        {
            if (_isPreInitial)
            {
                return;
            }

            var pts = PointExtensions.CalcEndSidePoints(pt, PrePoint, RoadHeight / 2);

            _prePointUp = pts[1];
            _prePointDown = pts[0];
            _isPreInitial = true;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            // Without this reset, the next redraw would reuse the side points left over from the
            // end of the previous pass.
            _isPreInitial = false;

            foreach (StylusPoint stylusPoint in StylusPoints)
            {
                var pt = (Point)stylusPoint;

                if (!CheckPoint(pt))
                {
                    continue;
                }

                EnsurePreSidePoints(pt);
                DrawPoint(drawingContext, pt);
            }
        }

        private void DrawActionFront(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            var pts = PointExtensions.CalcEndSidePoints(PrePoint, point, RoadHeight / 2);
            // The corners go previous up, new pts[0], new pts[1], previous down, so the path runs
            // along one side and back along the other without crossing.
            PathGeometry geom = PointExtensions.GeneratePathGeometry(new[] {_prePointUp, pts[0], pts[1], _prePointDown});
            drawingContext.DrawGeometry(_frontBrush, _frontPen, geom);
            // The rails are drawn after the fill so the white fill does not cover them.
            drawingContext.DrawLine(Pen, _prePointUp, pts[0]);
            drawingContext.DrawLine(Pen, _prePointDown, pts[1]);

            _prePointUp = pts[0];
            _prePointDown = pts[1];
            PrePoint = point;
        }

        private void DrawActionBack(DrawingContext drawingContext, Point point)
        {
            if (!CheckPoint(point))
            {
                return;
            }

            var pts = PointExtensions.CalcEndSidePoints(PrePoint, point, RoadHeight / 2);
            PathGeometry geom = PointExtensions.GeneratePathGeometry(new[] {_prePointUp, pts[0], pts[1], _prePointDown});
            // Dark segments are filled and outlined in gray, so they need no separate rail lines.
            drawingContext.DrawGeometry(Brush, Pen, geom);

            PrePoint = point;
            // Saving the new side points makes them the starting edge of the next quadrilateral.
            _prePointUp = pts[0];
            _prePointDown = pts[1];
        }
    }
}
