/*
 * Immutable pairing of a DrawingContext for debug drawing with a feedback size. The constructor
 * throws ArgumentNullException when the context is null.
 */
using System;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    public readonly struct InkStrokeRenderDebugInfo
    {
        public InkStrokeRenderDebugInfo([NotNull] DrawingContext debugDrawingContext, double feedbackSize)
        {
            // Only this constructor checks for null; default(InkStrokeRenderDebugInfo) still has a
            // null context.
            if (debugDrawingContext == null)
            {
                throw new ArgumentNullException(nameof(debugDrawingContext));
            }

            _debugDrawingContext = debugDrawingContext;
            _feedbackSize = feedbackSize;
        }

        public DrawingContext DebugDrawingContext => _debugDrawingContext;
        private readonly DrawingContext _debugDrawingContext;

        public double FeedbackSize => _feedbackSize;
        private readonly double _feedbackSize;
    }
}
