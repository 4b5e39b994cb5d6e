/*
 * Shows one marker view per paragraph that has a MarkerVisual, keyed by paragraph index. Each
 * marker is moved right by the editor width, and its opacity can be changed per paragraph after
 * layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using Sytazo.ComponentModel;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  internal class MarkerLayer : Layer
  {
    protected override int VisualChildrenCount => _visualChildList.Count;

    protected override Visual GetVisualChild(int index)
    {
      // Children are taken in the order of the dictionary's values, and the list is rebuilt on
      // every call.
      return _visualChildList.Values.ToList()[index];
    }

    /// <summary>
    /// 标记图层的视觉树 <编号 , 标记视觉树>。
    /// </summary>
    private readonly Dictionary<int, UIElement> _visualChildList = new();

    internal MarkerLayer() : base(KnownLayer.Marker)
    {
    }

    /// <summary>
    /// 布局标记视图
    /// </summary>
    /// <param name="paragraphLayoutDatas">段落布局数据</param>
    /// <param name="editorWidth">编辑器宽度</param>
    public void LayoutMarkerVisuals(List<ParagraphLayoutData> paragraphLayoutDatas, double editorWidth)
    {
      // Every relayout removes all markers and adds them again from scratch. ToList copies the
      // values before Clear empties the dictionary.
      foreach (var visual in _visualChildList.Values.ToList())
        RemoveVisualChild(visual);
      _visualChildList.Clear();

      for (var pid = 0; pid < paragraphLayoutDatas.Count; pid++)
      {
        if (paragraphLayoutDatas[pid].MarkerVisual == null) continue;
        var markerView = paragraphLayoutDatas[pid].MarkerVisual.CharView;
        AddVisualChild(markerView);
        var arrangeRect = paragraphLayoutDatas[pid].MarkerVisual.Bounds;
        // Marker 显示在右侧，这里偏移一下
        arrangeRect.X += editorWidth;
        markerView.Arrange(arrangeRect);
        _visualChildList.Add(pid, markerView);
      }
    }

    /// <summary>
    /// 更新当前视觉树的不透明视图
    /// </summary>
    /// <param name="opacityList">正逻辑顺序的段落列表</param>
    public void UpdateMarkerOpacity(Dictionary<int, double> opacityList)
    {
      if (!_visualChildList.Any())
        return;
      // Keys must be paragraph indexes that got a marker in the last layout. Any other key makes
      // the dictionary indexer throw.
      foreach (var (i, value) in opacityList)
        _visualChildList[i].Opacity = value;
      InvalidateVisual();
    }
  }
}
