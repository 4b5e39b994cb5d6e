/*
 * Hosts arbitrary extension UIElements as visual children, keeps them in sync with the latest list
 * of view and rectangle pairs, and arranges each one at its rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  internal class ExtensionalLayer : Layer
  {
    /// <summary>
    /// Turns hit testing back on for this layer only, so the hosted views can receive input. The
    /// layer's own HitTestCore overrides from Layer still report no hit for the layer itself.
    /// </summary>
    static ExtensionalLayer()
    {
      // 这里防止子类也重写
      // 子类重写请用 OverrideMetadata
      IsHitTestVisibleProperty.OverrideMetadata
      (
        typeof(ExtensionalLayer),
        new UIPropertyMetadata(true)
      );
    }

    protected override int VisualChildrenCount => _visualChildList.Count;

    protected override Visual GetVisualChild(int index)
    {
      return _visualChildList[index];
    }

    private readonly List<UIElement> _visualChildList = new();

    public ExtensionalLayer() : base(KnownLayer.Extensional)
    {
    }

    public void LayoutExtensionalVisuals(List<(UIElement, Rect)> visuals)
    {
      // visuals 列表中全部的 view
      var views = visuals.Select(tuple => tuple.Item1).ToList();
      // Views missing from the new list are removed first. ToList copies the list because
      // RemoveElement changes _visualChildList during the loop. An empty input removes every view.
      foreach (var element in _visualChildList.Where(element => !views.Contains(element)).ToList())
      {
        RemoveElement(element);
      }

      // A view listed twice is added once, thanks to the Contains check, and ends up at its last
      // rectangle.
      foreach (var (view, rect) in visuals)
      {
        // 新的视图才加入树
        if (!_visualChildList.Contains(view))
          AddElement(view);
        view.Arrange(rect);
      }
    }

    private void AddElement(UIElement view)
    {
      AddVisualChild(view);
      _visualChildList.Add(view);
    }

    private void RemoveElement(UIElement element)
    {
      RemoveVisualChild(element);
      _visualChildList.Remove(element);
    }
  }
}
