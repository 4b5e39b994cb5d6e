/*
 * Base visual for every editor layer, tagged with its KnownLayer kind. It turns hit testing off by
 * default and reports no hit for point or geometry tests, so layers do not catch input meant for
 * the editor beneath.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  /// <summary>
  /// 编辑器中所使用的各种 Layer 图层视觉 TextView
  /// </summary>
  public class Layer : UIElement
  {
    private readonly KnownLayer _knownLayer;

    public KnownLayer KnownLayer => _knownLayer;

    // 静态构造函数必须指定 UIElement， 已知规则。 编辑器中所有 Layer 图层均禁用命中结果
    static Layer()
    {
      // 这里防止子类也重写
      // 子类重写请用 OverrideMetadata
      IsHitTestVisibleProperty.OverrideMetadata(typeof(Layer), new UIPropertyMetadata(false));
    }

    public Layer(KnownLayer knownLayer)
    {
      _knownLayer = knownLayer;
    }

    protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters)
    {
      return null;
    }

    protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
    {
      return null;
    }
  }
}
