using System;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// <see cref="InkCanvas"/> 的线程管理接口。
    /// </summary>
    public interface IInkCanvasThreadManager
    {
        /// <summary>
        /// 在触摸Dispatcher线程中执行操作。
        /// </summary>
        /// <param name="action">将要执行的操作。</param>
        void RunInTouchDispatcher(Action action);

        /// <summary>
        /// 在主Dispatcher线程中执行操作。
        /// </summary>
        /// <param name="action">将要执行的操作。</param>
        void RunInMainDispatcher(Action action);
    }
}
