/*
 * Shared drawing engine for road-style strokes. Subclasses fill DrawActions and StepAmount and set
 * the pen through InitialDrawingAttributes. In DrawCore they pass each point through CheckPoint
 * and then DrawPoint, which runs the actions in a repeating cycle. PrePoint is shared state:
 * negative infinity means there is no previous point yet, and each action must move it to the
 * point it just drew to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    public abstract class RoadStrokeBase : StrokeBase
    {
        /// <summary>
        /// Position in DrawActions of the next action to run; wraps around at StepAmount.
        /// </summary>
        private int _index;

        protected double RoadHeight;

        protected Brush Brush;

        protected Pen Pen;

        protected Point PrePoint;

        protected int StepLength;

        /// <summary>
        /// Must equal DrawActions.Count; a larger value would index past the end of the list.
        /// </summary>
        protected int StepAmount;

        protected IList<Action<DrawingContext, Point>> DrawActions;

        protected abstract void InitialDrawBehaviors();

        protected RoadStrokeBase([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
        }

        protected RoadStrokeBase([NotNull] StylusPointCollection stylusPoints,
            [NotNull] DrawingAttributes drawingAttributes)
            : base(stylusPoints, drawingAttributes)
        {
        }

        protected virtual void InitialDrawingAttributes(Color color, double width)
        {
            Brush = new SolidColorBrush(color);
            Pen = new Pen(Brush, width)
            {
                StartLineCap = PenLineCap.Square,
                EndLineCap = PenLineCap.Square
            };
        }

        /// <summary>
        /// Returns false for a point at negative infinity, and for the first real point of a pass.
        /// That first point only seeds PrePoint and restarts the cycle at action 0. True means a
        /// segment from PrePoint can be drawn.
        /// </summary>
        protected bool CheckPoint(Point point)
        {
            if (point.X.Equals(double.NegativeInfinity) || point.Y.Equals(double.NegativeInfinity))
            {
                return false;
            }

            if (PrePoint.X.Equals(double.NegativeInfinity) || PrePoint.Y.Equals(double.NegativeInfinity))
            {
                PrePoint = point;
                _index = 0;
                return false;
            }

            return true;
        }

        protected void DrawPoint(DrawingContext drawingContext, Point pt)
        {
            DrawActions[_index].Invoke(drawingContext, pt);
            EnsureIndex();
        }

        /// <summary>
        /// Example with StepAmount 4: the index runs 0, 1, 2, 3, 0, and so on.
        /// </summary>
        private void EnsureIndex()
        {
            _index++;

            if (_index >= StepAmount)
            {
                _index = 0;
            }
        }
    }
}
