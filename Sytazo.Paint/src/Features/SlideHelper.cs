/*
 * Adds an attached bool IsSlideLock, false by default, and a bubbling SlideLock routed event. When
 * the property's value changes on a Slide, the change callback raises SlideLock with that slide as
 * source, so the slide and its ancestors can react through handlers added with
 * AddSlideLockHandler. The event carries no value; a handler reads the new state with
 * GetIsSlideLock on the source.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 提供对元素状态相关属性的附加支持。
    /// </summary>
    public static class SlideHelper
    {
        #region SlideHelper.SlideLockEvent 静态只读字段

        /// <summary>
        /// 表示 <see cref="Framework.Slide"/> 锁定状态改变的路由事件。
        /// </summary>
        public static readonly RoutedEvent SlideLockEvent = EventManager.RegisterRoutedEvent("SlideLock",
            RoutingStrategy.Bubble, typeof(EventHandler<SlideLockRoutedEventArgs>), typeof(SlideHelper));

        #endregion

        #region SlideHelper.AddSlideLockHandler() & SlideHelper.RemoveSlideLockHandler() 方法

        /// <summary>
        /// Handlers must be EventHandler&lt;SlideLockRoutedEventArgs&gt;, because the argument type
        /// casts each handler to that type when invoking it.
        /// </summary>
        public static void AddSlideLockHandler(UIElement element, EventHandler<SlideLockRoutedEventArgs> handler)
        {
            element.AddHandler(SlideLockEvent, handler);
        }

        public static void RemoveSlideLockHandler(UIElement element, EventHandler<SlideLockRoutedEventArgs> handler)
        {
            element.RemoveHandler(SlideLockEvent, handler);
        }

        /// <summary>
        /// The element is both the target and the source; with bubble routing, handlers on the
        /// slide run first, then those on its ancestors.
        /// </summary>
        private static void RaiseSlideLockEvent(UIElement element)
        {
            element.RaiseEvent(new SlideLockRoutedEventArgs(SlideLockEvent, element));
        }

        #endregion

        #region SlideHelper.IsSlideLock 依赖属性

        /// <summary>
        /// 表示 <see cref="Framework.Slide"/> 是否被锁定。
        /// </summary>
        public static readonly DependencyProperty IsSlideLockProperty =
            DependencyProperty.RegisterAttached("IsSlideLock", typeof(bool), typeof(SlideHelper),
                new PropertyMetadata(false, IsSlideLockPropertyChangedCallback));

        /// <summary>
        /// <see cref="IsSlideLockProperty"/> 依赖属性的属性值改变时的回调函数。
        /// </summary>
        private static void IsSlideLockPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changes on any other DependencyObject are stored but raise no event. WPF calls this
            // only when the effective value changes, so setting true twice raises the event once.
            if (d is Framework.Slide slide)
            {
                RaiseSlideLockEvent(slide);
            }
        }

        /// <summary>
        /// 设置指定 <see cref="DependencyObject"/> 的 <see cref="IsSlideLockProperty"/> 依赖属性的值。
        /// </summary>
        public static void SetIsSlideLock(DependencyObject element, bool value)
        {
            // Setting a value on a Slide can raise SlideLock synchronously before this call
            // returns.
            element.SetValue(IsSlideLockProperty, value);
        }

        /// <summary>
        /// 获取指定 <see cref="DependencyObject"/> 的 <see cref="IsSlideLockProperty"/> 依赖属性的值。
        /// </summary>
        public static bool GetIsSlideLock(DependencyObject element)
        {
            return (bool)element.GetValue(IsSlideLockProperty);
        }
        #endregion
    }

    /// <summary>
    /// 为 <see cref="SlideHelper.SlideLockEvent"/> 路由事件提供数据。
    /// </summary>
    public class SlideLockRoutedEventArgs : RoutedEventArgs
    {
        /// <inheritdoc />
        public SlideLockRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        /// <inheritdoc />
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<SlideLockRoutedEventArgs>)genericHandler)(genericTarget, this);
        }
    }

}
