/*
 * Draws the current selection as a single geometry filled with the default selection brush, and
 * redraws it on selection changes and after each render. A change made while the document is
 * building is held back. If that change leaves the selection empty, the drawing is cleared once
 * after the next render completes.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  /// <summary>
  /// 选区管理类
  /// </summary>
  internal class SelectionLayer : Layer
  {
    private readonly DocumentManager _documentManager;
    private readonly RenderManager _renderManager;
    /// <summary>
    /// Guards against subscribing the one-shot cleanup handler more than once while several
    /// selection changes happen during a build.
    /// </summary>
    private bool _hasRegistry;
    protected override int VisualChildrenCount => _visualChildList.Count;

    private readonly List<DrawingVisual> _visualChildList = new();

    internal SelectionLayer(DocumentManager documentManager, RenderManager renderManager) : base(KnownLayer.Selection)
    {
      _documentManager = documentManager;
      _renderManager = renderManager;
      _documentManager.SelectionChanged += DocumentManager_OnSelectionChanged;
      _renderManager.RenderCompleted += DocumentManager_OnRenderCompleted;
    }

    /// <summary>
    /// 监听渲染完成重绘选区
    /// </summary>
    private void DocumentManager_OnRenderCompleted(object sender, List<ParagraphLayoutData> paragraphLayoutDatas)
    {
      // 没有选区时，选区改变不重绘
      if (_documentManager.Selection.IsEmpty)
        return;
      RefreshSelection();
    }

    /// <summary>
    /// 监听选区改变
    /// </summary>
    private void DocumentManager_OnSelectionChanged(object sender, ValueChangeEventArgs<ISelection> e)
    {
      // During a build, the run bounds for the old drawing are not valid yet. A selection that is
      // not empty is redrawn by the RenderCompleted handler instead.
      if (_documentManager.IsDocumentBuilding)
      {
        // 文档构建时渲染，不重绘，但更新文档，如果要求选区为空，则构建完成后清除所有选区
        if (_documentManager.Selection.IsEmpty)
          CleanSelectionOnceAfterRenderCompleted();
        return;
      }
      // 有选区，则修改时重绘选区
      RefreshSelection();
    }

    #region -- 渲染选区 --

    /// <summary>
    /// 删除选区
    /// </summary>
    private void CleanSelectionOnceAfterRenderCompleted()
    {
      if (_hasRegistry) return;
      _hasRegistry = true;
      _renderManager.RenderCompleted += CleanSelection_OnRenderCompleted;
    }

    /// <summary>
    /// Unsubscribes itself first, so the cleanup runs exactly once for each registration.
    /// </summary>
    private void CleanSelection_OnRenderCompleted(object sender, List<ParagraphLayoutData> e)
    {
      _renderManager.RenderCompleted -= CleanSelection_OnRenderCompleted;
      _hasRegistry = false;
      CleanSelection();
    }

    private void CleanSelection()
    {
      // Visuals must leave the visual tree before the list is cleared, or they would stay attached
      // with no index in VisualChildrenCount.
      _visualChildList.ForEach(RemoveVisualChild);
      _visualChildList.Clear();
    }

    /// <summary>
    /// Clearing and then adding keeps at most one selection visual.
    /// </summary>
    private void RefreshSelection()
    {
      CleanSelection();
      AddSelection();
    }

    /// <summary>
    /// 绘制选区
    /// </summary>
    private void AddSelection()
    {
      if (_documentManager.Selection.IsEmpty)
        return;
      // The list is empty after CleanSelection, so only the new visual is added to the tree.
      _visualChildList.Add(BuildSelectionVisual());
      _visualChildList.ForEach(AddVisualChild);
    }

    /// <summary>
    /// 根据当前选区的情况进行修改
    /// </summary>
    private DrawingVisual BuildSelectionVisual()
    {
      var drawingVisual = new DrawingVisual();
      var drawingContext = drawingVisual.RenderOpen();
      var pathGeometry = TextHelperInner.BuildSelectionGeometry(_documentManager, _renderManager);
      drawingContext.DrawGeometry(TextContext.DefaultSelectionBrush, null, pathGeometry);
      // The drawing is committed only when the context is closed. The geometry comes from the
      // current document and render state.
      drawingContext.Close();
      return drawingVisual;
    }

    #endregion

    protected override Visual GetVisualChild(int index)
    {
      return _visualChildList[index];
    }
  }
}
