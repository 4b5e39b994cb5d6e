/*
 * Base class that wires one MultitouchEventSource, created for a given UIElement, to seven virtual
 * handlers that do nothing unless overridden. RegisterMultitouchEvents creates the source and
 * subscribes the handlers. UnregisterMultitouchEvents removes those subscriptions but leaves the
 * source listening to the element's touch events.
 */
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 用于处理 <see cref="MultitouchEventSource"/> 相关各项事件的基类。
    /// 借此注意分离 <see cref="SlideView"/> 功能中与多点触摸事件相关的功能。
    /// </summary>
    public abstract class MultitouchEventsHandler
    {
        /// <summary>
        /// 用于处理多点触摸事件的事件源（可以被继承方重写）。
        /// </summary>
        public IMultitouchEventSource MultitouchEventSource { get; protected set; }

        /// <summary>
        /// 注册多点触摸事件。
        /// </summary>
        /// <param name="element">处理哪个 <see cref="UIElement"/> 上发生的多点触摸事件。</param>
        protected void RegisterMultitouchEvents(UIElement element)
        {
            // Only the previous source's WPF touch hooks are removed here. Handlers subscribed to
            // it remain until UnregisterMultitouchEvents runs while it is still the current
            // source.
            if (MultitouchEventSource != null)
                MultitouchEventSource.UnregisterEvents();
            // The new source's constructor subscribes to the element's touch events right away.
            MultitouchEventSource =
                new MultitouchEventSource(element);

            // Each call subscribes the seven handlers only to the newly created source.
            MultitouchEventSource.TouchCaptured += TouchCapturedHandler;
            MultitouchEventSource.TouchMoved += TouchMovedHandler;
            MultitouchEventSource.TouchRealeased += TouchRealeasedHandler;
            MultitouchEventSource.AllDevicesReleased += AllDevicesReleasedHandler;
            MultitouchEventSource.MultitouchManipulationStarted += MultitouchManipulationStartedHandler;
            MultitouchEventSource.MultitouchManipulationDelta += MultitouchManipulationDeltaHandler;
            MultitouchEventSource.MultitouchManipulationFinished += MultitouchManipulationFinishHandler;
        }

        /// <summary>
        /// 解除对多点触摸事件的注册。
        /// </summary>
        protected void UnregisterMultitouchEvents()
        {
            // With no source yet, there is nothing to detach.
            if (MultitouchEventSource == null) return;

            // Only this object's handlers are removed; the source still receives touch input and
            // keeps raising events to any other subscribers.
            MultitouchEventSource.TouchCaptured -= TouchCapturedHandler;
            MultitouchEventSource.TouchMoved -= TouchMovedHandler;
            MultitouchEventSource.TouchRealeased -= TouchRealeasedHandler;
            MultitouchEventSource.AllDevicesReleased -= AllDevicesReleasedHandler;
            MultitouchEventSource.MultitouchManipulationStarted -= MultitouchManipulationStartedHandler;
            MultitouchEventSource.MultitouchManipulationDelta -= MultitouchManipulationDeltaHandler;
            MultitouchEventSource.MultitouchManipulationFinished -= MultitouchManipulationFinishHandler;
        }

        /// <summary>
        /// 获取新触控点的事件。
        /// </summary>
        protected virtual void TouchCapturedHandler(object sender, DeviceEventArgs e)
        {
        }

        /// <summary> 
        /// 触控点移动的事件。
        /// </summary>
        protected virtual void TouchMovedHandler(object sender, DeviceEventArgs e)
        {
        }

        /// <summary> 
        /// 触控点移除的事件。
        /// </summary>
        protected virtual void TouchRealeasedHandler(object sender, DeviceEventArgs e)
        {
        }

        /// <summary> 
        /// 所有的设备释放的事件。
        /// </summary>
        protected virtual void AllDevicesReleasedHandler(object sender, DeviceEventArgs e)
        {
        }

        /// <summary>
        /// 自动识别为多点触摸事件的事件。
        /// </summary>
        protected virtual void MultitouchManipulationStartedHandler(object sender, MultitouchEventArgs e)
        {
        }

        /// <summary>
        /// 多点数据信息产生变化。
        /// </summary>
        protected virtual void MultitouchManipulationDeltaHandler(object sender, MultitouchEventArgs e)
        {
        }

        /// <summary>
        /// 多点手势识别结束，手势状态重置。
        /// </summary>
        protected virtual void MultitouchManipulationFinishHandler(object sender, MultitouchEventArgs e)
        {
        }
    }
}
