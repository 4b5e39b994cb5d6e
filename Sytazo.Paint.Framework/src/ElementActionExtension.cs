/*
 * Keeps an element's locked and cloneable flags in an extension object that the element carries in
 * its Extensions collection, and round-trips both flags through ElementSaveInfo. Extension methods
 * on Element find that object, creating and adding one on first use, so callers can read or write
 * the lock without handling the extension themselves. A change of the lock while the extension has
 * an owner first tells the owner directly and then raises a bubbling routed event from it.
 * DateTimeExtensions is a separate helper that measures elapsed time against the current clock.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.ElementLockedActions;
using Sytazo.Storage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 操作扩展
    /// 这个扩展需要保存
    /// </summary>
    public class ElementActionExtension : IExtension<Element>, IExtensionSavable<ElementSaveInfo>
    {
        /// <summary>
        /// 当ElementActionExtension.IsLocked发生改变时触发
        /// </summary>
        public static readonly RoutedEvent ElementIsLockedChangedEvent = EventManager.RegisterRoutedEvent("ElementIsLockedChanged", RoutingStrategy.Bubble, typeof(EventHandler<ElementIsLockedChangedRoutedEventArgs>), typeof(ElementActionExtension));

        /// <summary>
        /// 获取或设置是否锁定
        /// </summary>
        public bool IsLocked
        {
            get => isLocked;
            set
            {
                var oldValue = isLocked;
                isLocked = value;
                // The value is stored even when detached, but notification needs an owner to raise
                // the event from. It is also skipped when the value is unchanged, so setting true
                // twice raises one event.
                if (owner != null && oldValue != value)
                {
                    var valueChangeEventArgs = new ValueChangeEventArgs<bool>(oldValue, value);
                    (owner as IExtensionPropertySensitive)?.IsLockedPropertyChanged(valueChangeEventArgs);

                    Slide slide = Slide.GetSlide(owner);
                    // The event bubbles, so a handler added on a container through
                    // AddElementIsLockedChangedEvent hears changes from every element beneath it;
                    // the args carry the slide looked up at this moment, the owner and the old and
                    // new values.
                    owner.RaiseEvent(new ElementIsLockedChangedRoutedEventArgs(ElementIsLockedChangedEvent, slide, owner, valueChangeEventArgs));
                }
            }
        }

        /// <summary>
        /// 获取或设置是否可以复制。
        /// </summary>
        public bool CanClone
        {
            get => canClone;
            set => canClone = value;
        }

        /// <summary>
        /// Set by Attached and cleared by Detached; while it is null, IsLocked changes raise
        /// nothing.
        /// </summary>
        private Element owner;

        private bool isLocked;

        private bool canClone;

        public void Attached(Element owner)
        {
            this.owner = owner;
        }

        public void Detached(Element owner)
        {
            this.owner = null;
        }

        public void GetSaveInfo(ref ElementSaveInfo info)
        {
            info.IsLocked = IsLocked;
            info.CanClone = CanClone;
        }

        public void SetSaveInfo(ElementSaveInfo info)
        {
            // Goes through the property setter, so restoring a locked state on an attached element
            // raises the lock-changed event like any other change.
            IsLocked = info.IsLocked;
            CanClone = info.CanClone;
        }
    }

    public static class ElementActionExtensions
    {
        public static bool GetIsLocked(this Element element)
        {
            return element.GetActionExtension().IsLocked;
        }

        public static void SetIsLocked(this Element element, bool value)
        {
            element.GetActionExtension().IsLocked = value;
        }

        public static void AddElementIsLockedChangedEvent(this Element element, EventHandler<ElementIsLockedChangedRoutedEventArgs> eventHandler)
        {
            AddElementIsLockedChangedEvent((UIElement)element, eventHandler);
        }

        public static void AddElementIsLockedChangedEvent(UIElement element, EventHandler<ElementIsLockedChangedRoutedEventArgs> eventHandler)
        {
            element.AddHandler(ElementActionExtension.ElementIsLockedChangedEvent, eventHandler);
        }

        /// <summary>
        /// 依据扩展管理器，获取扩展，不会返回空对象
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementActionExtension GetActionExtension(this Element element)
        {
            // Only the first extension of this type is used. If none exists, a new one is added,
            // so this never returns null and repeated calls return the same instance.
            var value = element.Extensions.OfType<ElementActionExtension>().FirstOrDefault();
            if (value == null)
            {
                value = new ElementActionExtension();
                element.Extensions.Add(value);
            }
            return value;
        }
    }

    /// <summary>
    /// DateTime类型的扩展方法
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// 扩展方法：判断是否在TimeSpan范围内
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        public static bool IsWithin(this DateTime dateTime, TimeSpan timeSpan)
        {
            // Compares against local DateTime.Now: a time 200 ms ago is within 500 ms, and a time
            // in the future gives a negative span and so always counts as within.
            return DateTime.Now - dateTime < timeSpan;
        }

        /// <summary>
        /// 扩展方法：判断是否在毫秒范围类内发生的
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public static bool IsWithin(this DateTime dateTime, double milliseconds)
        {
            return dateTime.IsWithin(TimeSpan.FromMilliseconds(milliseconds));
        }
    }
}
