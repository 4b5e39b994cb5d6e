using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows;
using Sytazo.Windows.Trees;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素锁定/解除锁定状态变更事件的参数，该类不使用路由事件，与基于路由的类型 <see cref="ElementLockRoutedEventArgs"/> 不同。
    /// </summary>
    public class ElementLockEventArgs : EventArgs
    {
        /// <summary>
        /// 元素状态发生变化。
        /// </summary>
        public IElement Element { get; internal set; }

        /// <summary>
        /// 元素所在场景。
        /// </summary>
        public Slide Slide { get; internal set; }

        /// <summary>
        /// 用元素状态发生变化的场景和元素信息创建这个参数。
        /// </summary>
        /// <param name="slide">场景。</param>
        /// <param name="element">元素。</param>
        public ElementLockEventArgs(Slide slide, IElement element)
        {
            Slide = slide;
            Element = element;
        }

        /// <summary>
        /// 由路由事件的参数构建类型事件的参数。
        /// </summary>
        /// <param name="e">路由事件的参数。</param>
        /// <returns>对原路由参数兼容的路由参数。</returns>
        public static ElementLockEventArgs FromRoutedEventArgs(ElementLockRoutedEventArgs e)
        {
            // Only Slide and Element are copied; routing state such as Handled is not carried
            // over.
            return new ElementLockEventArgs(e.Slide, e.Element);
        }
    }

}
