namespace Sytazo.Windows.Media;

/// <summary>
///   表示临时重新加载图像的范围与方式。
/// </summary>
public enum ReloadMode
{
  /// <summary>
  ///   仅供显示：已加载的图像按正常渲染流程重绘。
  /// </summary>
  Display,

  /// <summary>
  ///   可视树中的全部图像，立即按给定缩放重新生成。
  /// </summary>
  OnlyVisualElement,

  /// <summary>
  ///   可视树中的图像，但跳过 <see cref="BitmapRenderingMode.WhenArranged" />（惰性）渲染的图像。
  /// </summary>
  OnlyVisualElementExceptLazy,

  /// <summary>
  ///   可视树和逻辑树中的全部图像。
  /// </summary>
  All,
}
