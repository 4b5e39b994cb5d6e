using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Collections;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素加入/移除分组发生变化后的参数。这个类不基于路由事件，与基于路由事件的类 <see cref="ElementsGroupRoutedEventArgs"/>不同。
    /// </summary>
    public class ElementsGroupEventArgs : EventArgs
    {
        /// <summary>
        /// 元素。
        /// </summary>
        public IElement[] Elements { get; internal set; }

        /// <summary>
        /// 元素所在场景。
        /// </summary>
        public Slide Slide { get; internal set; }

        /// <summary>
        /// 元素分组。
        /// </summary>
        public ElementGroup Group { get; internal set; }

        /// <summary>
        /// 用场景和元素分组信息构建分组参数。
        /// </summary>
        /// <param name="slide">场景。</param>
        /// <param name="group">元素分组。</param>
        /// <param name="elements">元素。</param>
        public ElementsGroupEventArgs(Slide slide, ElementGroup group, IEnumerable<IElement> elements)
        {
            Slide = slide;
            Group = group;
            Elements = elements as IElement[] ?? elements.ToArray();
        }

        /// <summary>
        /// 由路由事件的参数构建类型事件的参数。
        /// </summary>
        /// <param name="e">路由事件的参数。</param>
        /// <returns>对原路由参数兼容的路由参数。</returns>
        public static ElementsGroupEventArgs FromRoutedEventArgs(ElementsGroupRoutedEventArgs e)
        {
            // The Elements array is passed through, so both argument objects share the same array
            // instance.
            return new ElementsGroupEventArgs(e.Slide, e.Group, e.Elements);
        }

    }
}
