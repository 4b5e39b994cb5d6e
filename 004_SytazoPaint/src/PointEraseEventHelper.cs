/*
 * Static relay for point-erase notifications raised through internal On methods; each null check
 * means nothing happens without handlers.
 */
using System;

namespace Sytazo.Paint
{
    public static class PointEraseEventHelper
    {
        public static event EventHandler<OperationSynchronousEventArgs> OperationSynchronous;

        internal static void OnOperationSynchronous(object sender, OperationSynchronousEventArgs args)
        {
            // Outside code can only add or remove handlers for this event; raising it goes through
            // this method.
            OperationSynchronous?.Invoke(sender, args);
        }

        /// <summary>
        /// The point-erase handlers are public delegate fields rather than events, so outside code
        /// can assign, replace or invoke them directly.
        /// </summary>
        public static EventHandler<SelectEventArgs> PointEraseStartedEvent;

        internal static void OnPointEraseStarted(object sender, SelectEventArgs e)
        {
            PointEraseStartedEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointErasingEvent;

        internal static void OnPointErasing(object sender, SelectEventArgs e)
        {
            PointErasingEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointEraseCompletedEvent;

        internal static void OnPointEraseCompleted(object sender, SelectEventArgs e)
        {
            PointEraseCompletedEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointEraseCancelEvent;

        internal static void OnPointEraseCanceled(object sender, SelectEventArgs e)
        {
            PointEraseCancelEvent?.Invoke(sender, e);
        }


    }
}
