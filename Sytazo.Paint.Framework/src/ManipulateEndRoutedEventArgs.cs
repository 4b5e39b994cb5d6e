using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示变换完成时所产生的路由事件数据。
    /// </summary>
    public class ManipulateEndRoutedEventArgs : ManipulateTransformRoutedEventArgs
    {
        /// <summary>
        /// 使用指定的参数初始化 <see cref="ManipulateEndRoutedEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="slide">变换所针对的目标幻灯片。</param>
        /// <param name="elements">一组待变换的元素。</param>
        public ManipulateEndRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
            : base(Transformer.TransformCompletedEvent, slide, elements)
        {
        }
    }
}
