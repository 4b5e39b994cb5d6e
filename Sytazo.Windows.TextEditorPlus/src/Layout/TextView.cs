/*
 * Stacks the editor's layers (text lines, markers and extensional chars) as ordered WPF children.
 * After RenderManager.RenderCompleted, once the wait flag is cleared, it lays out line visuals,
 * marker visuals and extensional char views from the paragraph layout data. Layers are kept
 * ordered by KnownLayer on insert, and the text layer is replaced when the arranging type changes.
 * The render handler uses the line layer from SwitchTextLayer and the marker and extensional
 * layers from InitializeUntilNotEmpty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Core;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
    /// <summary>
    /// 渲染文本（非扩展字符）叠加层，用于承载 文本 光标 背景色 高亮等等
    /// </summary>
    internal class TextView : FrameworkElement, ILazyInitialize
    {
        private readonly RenderManager _renderManager;

        // 是否还在等待初始化，等待时不布局 visual
        private bool _initializeUntilEditable = true;

        private TextLayerBase _lineLayer;

        // 叠加层
        private readonly UIElementCollection _visualChildren;

        // 字符扩展叠加层
        private ExtensionalLayer _extensionalLayer;

        // 选择周围的叠加层
        private MarkerLayer _markerLayer;

        internal TextView(RenderManager renderManager)
        {
            _renderManager = renderManager;

            // 设置叠加层
            FocusVisualStyle = null!;
            // This element is both the visual and the logical parent, so adding a layer makes it a
            // child of this TextView.
            _visualChildren = new UIElementCollection(this, this);

            // 更新
            _renderManager.RenderCompleted += RenderManger_OnRenderCompleted;
        }

        /// <summary>
        /// 初始化直到能编辑
        /// </summary>
        public void InitializeUntilEditable()
        {
            // Only clears the wait flag and creates no layers, so later renders rely on
            // SwitchTextLayer and InitializeUntilNotEmpty having set all three layers.
            _initializeUntilEditable = false;
        }

        // 初始化直到文本模型不为空
        public void InitializeUntilNotEmpty()
        {
            _markerLayer = new MarkerLayer();

            // Calling this method a second time fails at InsertLayer, because a layer with the
            // same KnownLayer already exists.
            _renderManager.UpdateMarkerOpacity += (sender, renderInfo) => _markerLayer.UpdateMarkerOpacity(renderInfo);
            InsertLayer(_markerLayer);

            _extensionalLayer = new ExtensionalLayer();
            InsertLayer(_extensionalLayer);

            _initializeUntilEditable = false;
        }

        private void RenderManger_OnRenderCompleted(object sender, List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            // Render results that arrive before the flag is cleared are dropped, not queued.
            if (_initializeUntilEditable)
            {
                return;
            }

            _lineLayer.LayoutLineVisuals(paragraphLayoutDatas, _renderManager.DocumentManager.EditorWidth);

            // 左右排版则是横线，不需要传递
            _markerLayer.LayoutMarkerVisuals(paragraphLayoutDatas,
                _renderManager.DocumentManager.ArrangingType == ArrangingType.Vertical ? _renderManager.DocumentManager.EditorWidth : 0
            );

            LayoutExtensionalVisual(paragraphLayoutDatas);
        }

        private void LayoutExtensionalVisual(List<ParagraphLayoutData> data)
        {
            List<(UIElement, Rect)> extensionCharVisuals = new List<(UIElement, Rect)>();

            foreach (var paragraphLayoutData in data)
            {
                foreach (var line in paragraphLayoutData.Lines)
                {
                    // Only extensional char visuals that are hit-test visible are passed to the
                    // extensional layer.
                    var extensionCharVisualInLine = line.LineRenderData.CharVisuals.OfType<ExtensionCharVisual>().Where(visual => visual.IsHitTestVisible).ToList();
                    extensionCharVisualInLine.ForEach(visual =>
                    {
                        // Bounds are translated from the line's coordinates into this element's
                        // coordinates, so the extensional layer positions all views in one space.
                        var newBounds = UIElementTranslateUtils.TranslateRect(line, visual.Bounds, this);

                        extensionCharVisuals.Add((visual.View, newBounds));
                    });
                }
            }

            _extensionalLayer.LayoutExtensionalVisuals(extensionCharVisuals);
        }


        /// <summary>
        /// 根据排版类型创建对应的文本层
        /// </summary>
        /// <param name="arrangingType">排版类型</param>
        /// <exception cref="ArgumentOutOfRangeException">不支持的模式</exception>
        internal void SwitchTextLayer(ArrangingType arrangingType)
        {
            // The old text layer is detached before a new one is created for the mode.
            Layer textLayer = _lineLayer;
            RemoveLayer(textLayer);

            switch (arrangingType)
            {
                case ArrangingType.Horizontal:
                    _lineLayer = new HorizontalTextLayer();
                    break;
                case ArrangingType.Vertical:
                    _lineLayer = new VerticalTextLayer();
                    break;
                case ArrangingType.Mongolian:
                    _lineLayer = new MongolianTextLayer();
                    break;
                default:
                    // An unsupported mode throws after the old layer has already been removed and
                    // before paragraphs are cleaned.
                    throw new ArgumentOutOfRangeException(nameof(arrangingType), arrangingType, null);
            }

            _renderManager.CleanParagraphs();

            InsertLayer(_lineLayer);
        }

        /// <summary>
        /// 插入层
        /// </summary>
        /// <param name="layer">要插入的层</param>
        /// <exception cref="ArgumentNullException">层为空</exception>
        internal void InsertLayer(Layer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            // Inserts before the first child with a larger KnownLayer, so children stay sorted and
            // later ones draw above earlier ones. Example: with layers ranked 1 and 3, a layer
            // ranked 2 goes at index 1.
            for (int i = 0; i < _visualChildren.Count; i++)
            {
                var nextLayerType = ((Layer) _visualChildren[i]).KnownLayer;
                if (nextLayerType == layer.KnownLayer)
                {
                    // Duplicates are detected by KnownLayer, not by instance.
                    throw new ArgumentException("layer is already exist");
                }

                if (nextLayerType > layer.KnownLayer)
                {
                    _visualChildren.Insert(i, layer);
                    return;
                }
            }

            // No larger layer was found, or the collection is empty, so the layer is appended at
            // the end.
            _visualChildren.Add(layer);
        }

        /// <summary>
        /// 移除层
        /// </summary>
        internal void RemoveLayer(Layer layer)
        {
            // A layer that is not present, such as null on the first switch, is ignored.
            if (_visualChildren.Contains(layer))
            {
                _visualChildren.Remove(layer);
                RemoveVisualChild(layer);
                RemoveLogicalChild(layer);
            }
        }

        /// <summary>
        /// 更新字符渲染模式 标准模式 或者 位图模式
        /// </summary>
        /// <param name="cacheMode">渲染模式 标准模式 一个Visual 一个渲染纹理</param>
        internal void UpdateCacheMode(CacheMode cacheMode)
        {
            CacheMode = cacheMode;
            // The line layer passes the mode on to each of its line visuals.
            _lineLayer.UpdateCacheMode(cacheMode);
        }

        protected override int VisualChildrenCount => _visualChildren.Count;

        protected override Visual GetVisualChild(int index) => _visualChildren[index];
    }
}
