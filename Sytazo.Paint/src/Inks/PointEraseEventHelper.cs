/*
 * Static hooks for point erasing. A real event carries operation-sync args, and four public
 * delegate fields cover the started, erasing, completed and canceled stages, each raised by an
 * internal On* method. Because the stage hooks are fields, outside code can assign them with = and
 * replace every earlier subscriber, or invoke them directly.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 与点擦方式有关的移出、依赖项与事件
    /// </summary>
    [Sytazo.Diagnostics.Annotations.PublicAPI]
    public static class PointEraseEventHelper
    {
        /// <summary>
        /// 订阅该事件以实现点擦跨屏同步功能
        /// </summary>
        public static event EventHandler<OperationSynchronousEventArgs> OperationSynchronous;

        internal static void OnOperationSynchronous(object sender, OperationSynchronousEventArgs args)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op.
            OperationSynchronous?.Invoke(sender, args);
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static EventHandler<SelectEventArgs> PointEraseStartedEvent;

        internal static void OnPointEraseStarted(object sender, SelectEventArgs e)
        {
            // The field is read once by the null-conditional invoke, so handlers run with the
            // delegate present at that moment.
            PointEraseStartedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static EventHandler<SelectEventArgs> PointErasingEvent;

        internal static void OnPointErasing(object sender, SelectEventArgs e)
        {
            PointErasingEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static EventHandler<SelectEventArgs> PointEraseCompletedEvent;

        internal static void OnPointEraseCompleted(object sender, SelectEventArgs e)
        {
            PointEraseCompletedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static EventHandler<SelectEventArgs> PointEraseCancelEvent;

        internal static void OnPointEraseCanceled(object sender, SelectEventArgs e)
        {
            PointEraseCancelEvent?.Invoke(sender, e);
        }
    }
}
