/*
 * Abstracts the host blackboard for the input source: the board to draw on, an optional drag
 * operation whose completion releases queued touches, and paired pen and eraser mode requests.
 */
using Sytazo.Paint.Framework;
using System;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public interface IBlackboard
    {
        Board Board { get; }
        IDragElementModeOperation DragElementModeOperation { get; }

        void StartEnsureEraserMode();
        void EndEnsureEraserMode();
        void StartEnsurePenMode();
        void EndEnsurePenMode();
    }
    public interface IDragElementModeOperation
    {
        event EventHandler DragCompleted;
        bool IsDragging { get; }

    }
}
