/*
 * Static relay for erase start, running, complete and selection-erase notifications. Each private
 * static event is reached through a public add/remove accessor for subscribers, and is raised only
 * by an internal On* method for code in this assembly. Because the events are static, a handler
 * stays attached until it is removed and receives erases from every sender. The sender and args
 * are passed through unchanged. IsReady asks an externally supplied delegate on each read.
 */
using System;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 这里的事件并未经过板子管理，所以不建议使用，过期将会移除
    /// </summary>
    public static class EraseEventHelper
    {
        /// <summary>
        /// Backing events for the public accessors below; keeping them private means only the
        /// internal On* methods can raise them.
        /// </summary>
        private static event EventHandler<EraseStartEventArgs> EraseStartEvent;
        private static event EventHandler<EraseRunningEventArgs> EraseRunningEvent;
        private static event EventHandler<EraseCompleteEventArgs> EraseCompleteEvent;

        /// <summary>
        /// Backing event for SelectionEraseInvoked, raised only through OnSelectionEraseInvoked.
        /// </summary>
        private static event EventHandler<SelectionEraseEventArgs> selectionEraseEvent;

        [Obsolete("耦合EasiNet，在解决完冲突删除")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool IsReady => IsReadyInvoker();

        [Obsolete("耦合EasiNet，在解决完冲突删除")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static Func<bool> IsReadyInvoker { private get; set; }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static event EventHandler<EraseStartEventArgs> EraseStart
        {
            add => EraseStartEvent += value;
            remove => EraseStartEvent -= value;
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static event EventHandler<EraseRunningEventArgs> EraseRunning
        {
            add => EraseRunningEvent += value;
            remove => EraseRunningEvent -= value;
        }

        /// <summary>
        /// 外部订阅方法
        /// </summary>
        public static event EventHandler<EraseCompleteEventArgs> EraseComplete
        {
            add => EraseCompleteEvent += value;
            remove => EraseCompleteEvent -= value;
        }

        internal static void OnEraseStart(object sender, EraseStartEventArgs args)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op; handlers run
            // synchronously on the caller's thread in subscription order.
            EraseStartEvent?.Invoke(sender, args);
        }

        internal static void OnEraseRunning(object sender, EraseRunningEventArgs args)
        {
            EraseRunningEvent?.Invoke(sender, args);
        }

        internal static void OnEraseComplete(object sender, EraseCompleteEventArgs args)
        {
            EraseCompleteEvent?.Invoke(sender, args);
        }

        public static event EventHandler<SelectionEraseEventArgs> SelectionEraseInvoked
        {
            add => selectionEraseEvent += value;
            remove => selectionEraseEvent -= value;
        }

        internal static void OnSelectionEraseInvoked(object sender, SelectionEraseEventArgs args)
        {
            // Same pattern as the erase events: no subscribers means nothing happens.
            selectionEraseEvent?.Invoke(sender, args);
        }
    }
}
