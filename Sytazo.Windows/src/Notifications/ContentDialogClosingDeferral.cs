/*
 * Holds a completion callback given by its internal creator and runs it when a handler calls
 * Complete to signal that its deferred closing work has finished.
 */
using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 使你可以暂停关闭默认对话框，直到异步函数返回并且您将其推迟。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogClosingDeferral
    {
        private Action _onComplete;

        internal ContentDialogClosingDeferral(Action onComplete)
        {
            _onComplete = onComplete;
        }

        /// <summary>
        /// 表示异步操作已完成。
        /// </summary>
        public void Complete()
        {
            // If the callback is null, Complete does nothing.
            _onComplete?.Invoke();
        }
    }
}
