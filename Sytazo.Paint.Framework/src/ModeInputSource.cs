using System;
using System.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <c>IModeInputSource</c> 的抽象“树”节点实现。
    /// </summary>
    /// <remarks>
    /// 此类属于抽象类。实现接口请使用 <see cref="ModeInputSource"/>。
    /// </remarks>
    public abstract class ModeInputSource : IModeInputSource
    {
        /// <summary>
        /// When null, Container falls back to EventSource.
        /// </summary>
        private Func<UIElement> _containerFactory;

        /// <summary>
        /// 始终接收输入事件的用户控件。
        /// </summary>
        protected UIElement EventSource { get; private set; }

        /// <summary>
        /// 如果输入操作存在于该控件中，即便和 <see cref="EventSource"/> 事件源不同，也认定此输入事件。
        /// <remarks>
        /// <para>此属性通常可以为 <c>null</c>.</para>
        /// <para>注意：请不要频繁使用 <c>GetDescendantVisual</c> 去获取新的 Container。请尝试用 <c>VisualAncestor</c> 去获取。</para>
        /// </remarks>
        /// </summary>
        protected UIElement Container
        {
            // The factory is called on every read, so a Container value is never cached. Keep the
            // factory cheap.
            get { return _containerFactory != null ? _containerFactory() : EventSource; }
        }

        /// <summary>
        /// 附加一个输入源。
        /// </summary>
        /// <param name="eventSource">将始终处理输入事件的元素。</param>
        /// <param name="getContainer">获取容器的方法。一般使用 Package.GetOrCreateBoard。</param>
        public void Attach(UIElement eventSource, Func<UIElement> getContainer = null)
        {
            // The container factory and event source are assigned before OnAttached runs, so
            // overrides can already read Container and EventSource.
            _containerFactory = getContainer;
            EventSource = eventSource;
            OnAttached(eventSource);
        }

        /// <summary>
        /// 断开输入源。
        /// </summary>
        public void Detach()
        {
            // OnDetaching runs while EventSource is still set, so overrides can unhook handlers
            // from it. The container factory is not cleared.
            OnDetaching();
            EventSource = null;
        }

        /// <summary>
        /// 在绑定输入事件后触发。适用于挂载事件。
        /// </summary>
        /// <param name="eventSource">作为输入事件的元素。</param>
        protected virtual void OnAttached(UIElement eventSource)
        {
        }

        /// <summary>
        /// 在即将解绑输入事件前触发。适用于解挂事件。
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// The events are exposed only through the interface. Subclasses raise them with the
        /// RaiseInput methods but cannot subscribe directly.
        /// </summary>
        event ModeInputEventHandler IModeInputSource.InputDown
        {
            add { InputDown += value; }
            remove { InputDown -= value; }
        }

        event ModeInputEventHandler IModeInputSource.InputMove
        {
            add { InputMove += value; }
            remove { InputMove -= value; }
        }

        event ModeInputEventHandler IModeInputSource.InputHover
        {
            add { InputHover += value; }
            remove { InputHover -= value; }
        }

        event ModeInputEventHandler IModeInputSource.InputUp
        {
            add { InputUp += value; }
            remove { InputUp -= value; }
        }

        /// <summary>
        /// 按下事件。
        /// </summary>
        private event ModeInputEventHandler InputDown;

        /// <summary>
        /// 移动事件。
        /// </summary>
        private event ModeInputEventHandler InputMove;

        /// <summary>
        /// 悬浮事件。
        /// </summary>
        private event ModeInputEventHandler InputHover;

        /// <summary>
        /// 抬起事件。
        /// </summary>
        private event ModeInputEventHandler InputUp;

        /// <summary>
        /// 触发设备按下输入事件。
        /// </summary>
        /// <param name="e">输入的事件。</param>
        protected void RaiseInputDown(ModeInputEventArgs e)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invoke.
            var handler = InputDown;
            handler?.Invoke(this, e);
        }

        /// <summary>
        ///  触发移动输入事件。
        /// </summary>
        /// <param name="e">输入的事件。</param>
        protected void RaiseInputMove(ModeInputEventArgs e)
        {
            var handler = InputMove;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// 触发设备悬浮输入事件。
        /// </summary>
        /// <param name="e">输入的事件。</param>
        protected void RaiseInputHover(ModeInputEventArgs e)
        {
            var handler = InputHover;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// 设备抬起输入事件。
        /// </summary>
        /// <param name="e">输入的事件。</param>
        protected void RaiseInputUp(ModeInputEventArgs e)
        {
            var handler = InputUp;
            handler?.Invoke(this, e);
        }
    }
}
