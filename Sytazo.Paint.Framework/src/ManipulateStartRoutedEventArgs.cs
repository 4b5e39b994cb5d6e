using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示变换开始时所产生的路由事件数据。
    /// </summary>
    public class ManipulateStartRoutedEventArgs : ManipulateTransformRoutedEventArgs
    {
        /// <summary>
        /// 初始化 <see cref="ManipulateStartRoutedEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="slide">变换所针对的目标元素。</param>
        /// <param name="elements">一组待变换的元素。</param>
        public ManipulateStartRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
            : base(Transformer.TransformStartedEvent, slide, elements)
        {
        }
    }
}
