using System.Collections.Generic;

namespace Sytazo.Paint.Framework 
{
  /// <summary>
  /// 表示与画板上图元全部类型的移动拖拽变换操作相关的事件数据。
  /// </summary>
  public class ManipulatingRoutedEventArgs : ManipulateTransformRoutedEventArgs
  {
    /// <summary>
    /// 初始化 <see cref="ManipulatingRoutedEventArgs"/> 类的新实例。
    /// </summary>
    /// <param name="slide">操作所在的当前页面。</param>
    /// <param name="elements">操作中应用变换的图元。</param>
    public ManipulatingRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
      : base(Transformer.TransformDeltaEvent, slide, elements)
    { }
  }
}
