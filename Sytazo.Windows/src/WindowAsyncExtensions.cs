using Sytazo.Diagnostics.Annotations;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Sytazo.Windows
{
    /// <summary>
    /// 允许异步操作的相关拓展方法。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public static class WindowAsyncExtensions
    {
        #region 公共方法

        /// <summary>
        /// 显示一个异步的对话框窗体，当该窗体被关闭时继续运行。
        /// </summary>
        /// <param name="window">设置或获取异步窗体的实例。</param>
        /// <param name="priority">设置执行调度的优先级。</param>
        /// <returns>返回一个表明是否应采取进一步操作(dialog = true)的值，或者如果该值被会话 (dialog = false) 终端用户操纵或丢弃（无论丢弃是否具有取消效果），则表示上下文。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> 为 <see langword="null"/>。</exception>
        /// <exception cref="InvalidOperationException">通过在同一线程上创建一个对模态对话框窗口的嵌套（递归）调用来修改窗口状态。</exception>
        /// <exception cref="InvalidOperationException">通过在对话框显示时将窗口的状态更改为 <see cref="WindowState.Minimized"/> 来修改窗口状态。</exception>
        public static async Task<bool?> ShowDialogAsync([NotNull] this Window window, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            // The dialog is queued on the calling thread's dispatcher, so the task is returned
            // before the window opens and completes with ShowDialog's result once it closes. Call
            // this from the thread that owns the window.
            return await Dispatcher.CurrentDispatcher.InvokeAsync(window.ShowDialog, priority);
        }

        #endregion
    }
}
