/*
 * Lays out the document held by a DocumentManager as paragraphs for horizontal, vertical and
 * Mongolian arrangement, and answers hit-testing and bounds queries against that layout. Document
 * and style events mark the affected paragraphs dead and queue a redraw. Caret and selection
 * events only recompute marker opacity. A redraw runs on the dispatcher captured at construction:
 * it refreshes per-character geometry, picks a render width, rebuilds only dead or new paragraphs,
 * and reuses cached layout data for live ones. It then stores the new paragraph list, places
 * markers and lines, assigns each paragraph's VisualTop, and raises RenderCompleted followed by
 * marker opacities. Query methods such as GetParagraphByPosition and GetRunBoundsByCaretOffset
 * read the Paragraphs list and VisualTop values left by the last build.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Threading.Reentrancy;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Utils;

#endregion

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 渲染管理器
    /// </summary>
    internal class RenderManager : ITextGeometryRender
    {
        #region private

        /// <summary>
        /// Paragraph的可视元素，缓存优化
        /// </summary>
        private readonly ParagraphVisualMappingCache paragraphVisualMappingCache = new ParagraphVisualMappingCache();

        /// <summary>
        /// 用于保存上次记录的渲染范围
        /// </summary>
        private ISegment lastSegment = SimpleSegment.Invalid;

        /// <summary>
        /// Laid-out paragraphs in document order. BuildParagraphs fills a new list by walking the
        /// paragraph tree in order, so later passes pair it index by index with the returned layout
        /// data.
        /// </summary>
        private List<ParagraphBase> paragraphs = new List<ParagraphBase>();

        /// <summary>
        /// 重绘任务，确保任意时刻仅有一个正在运行的重绘任务。
        /// </summary>
        private readonly KeepLastReentrancyTask<object, object> redrawReentrancyTask;

        /// <summary>
        /// 重绘任务中应该在UI线程调用的重绘部分的Dispatcher
        /// </summary>
        private readonly Dispatcher redrawInnerDispatcher;

        /// <summary>
        /// Backing field for IsCharGeometryCacheable. BuildTextGeometry reads it on every call to
        /// choose its geometry path. It starts false, so geometry is built without the cache until
        /// a caller sets the property.
        /// </summary>
        private bool _isCharGeometryCacheable;

        /// <summary>
        /// 是否开启render
        /// </summary>
        private bool _isRedrawEnabled = true;

        /// <summary>
        /// Largest paragraph VisualWidth from the last build, written by
        /// BuildDocumentHeightAndWidth.
        /// </summary>
        private double documentWidth;

        /// <summary>
        /// Sum of paragraph VisualHeights from the last build. DocumentOutlineSize adds the first
        /// and last paragraph outline deltas to it, e.g. 300 + 4 + 6 = 310.
        /// </summary>
        private double documentHeight;

        /// <summary>
        /// Source of characters, properties, editor size and arranging settings. Every layout and
        /// query step reads through it, and the constructor subscribes to its change events.
        /// </summary>
        private readonly DocumentManager documentManager;

        #endregion

        /// <summary>
        /// 是否可以缓存
        /// </summary>
        public bool IsCharGeometryCacheable
        {
            get => _isCharGeometryCacheable;
            set => _isCharGeometryCacheable = value;
        }

        #region Paragraphs

        /// <summary>
        /// 获取第一个有VisualHeight的paragraph的DeltaOutlineTop
        /// 如果没获取到返回0
        /// </summary>
        public double DeltaOutlineTop
        {
            get
            {
                if (Paragraphs.Count > 0)
                {
                    // Reads the first stored paragraph whether or not it has visible height. An
                    // empty list, before any build or after CleanParagraphs, yields 0.
                    return Paragraphs.First().DeltaOutlineTop;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 获取最后一个paragraph的DeltaOutlineBottom
        /// 如果没获取到返回0
        /// </summary>
        public double DeltaOutlineBottom
        {
            get
            {
                if (Paragraphs.Count > 0)
                {
                    // Mirror of DeltaOutlineTop for the last stored paragraph; 0 while no
                    // paragraphs are stored.
                    return Paragraphs.Last().DeltaOutlineBottom;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 当前Document的宽度
        /// </summary>
        internal double DocumentWidth
        {
            get => documentWidth;
            set => documentWidth = value;
        }

        /// <summary>
        /// 当前Document的高度
        /// </summary>
        internal double DocumentHeight
        {
            get => documentHeight;
            set => documentHeight = value;
        }

        /// <summary>
        /// 获取当前文档大小
        /// 该值会影响管理器的ExtentSize
        /// </summary>
        /// <returns>
        /// 文档大小，框体越界后会增加
        /// </returns>
        internal Size DocumentOutlineSize =>
            new(DocumentWidth, DocumentHeight + DeltaOutlineTop + DeltaOutlineBottom);

        internal DocumentManager DocumentManager => documentManager;

        internal IReadOnlyList<ParagraphBase> Paragraphs => paragraphs;

        /// <summary>
        /// 清除存储的所有段
        /// </summary>
        internal void CleanParagraphs()
        {
            // Only empties the list. The next build then finds no existing paragraph through
            // GetParagraphByParagraphNumber, so it creates and fully builds every paragraph.
            paragraphs.Clear();
        }

        /// <summary>
        /// 设置存储的段
        /// </summary>
        private void SetParagraphs(List<ParagraphBase> p)
        {
            // Replaces the list reference rather than copying into it, so an IReadOnlyList taken
            // earlier from Paragraphs keeps the previous build's paragraphs.
            paragraphs = p;
        }

        
        /// <summary>
        /// 渲染结束引发的事件
        /// </summary>
        internal event EventHandler<List<ParagraphLayoutData>> RenderCompleted;
        

        /// <summary>
        /// 改变MarkerOpacity引发的事件
        /// </summary>
        internal event EventHandler<Dictionary<int, double>> UpdateMarkerOpacity;

        private void OnUpdateMarkerOpacity(Dictionary<int, double> opacityList)
        {
            // The map goes from zero-based paragraph index to opacity. Paragraphs without a marker
            // have no entry.
            UpdateMarkerOpacity?.Invoke(this, opacityList);
        }

        #endregion

        internal RenderManager(DocumentManager documentManager)
        {
            this.documentManager = documentManager;

            // Document and style changes trigger a redraw of the affected range. An arranging-type
            // change only corrects cached geometry and extensional char sizes here and queues no
            // redraw itself.
            DocumentManager.DocumentChanged += DocumentManager_OnDocumentChanged;
            DocumentManager.StyleChanged += DocumentManager_OnStyleChanged;
            DocumentManager.ArrangingTypeChanged += DocumentManager_OnArrangingTypeChanged;


            // Clears IsDocumentBuilding when a build finishes. RedrawInner raises RenderCompleted
            // before it calls UpdateMarkerState, which returns early while the flag is set, so
            // this handler lets that marker update go ahead.
            RenderCompleted += (sender, list) => { DocumentManager.IsDocumentBuilding = false; };

            // Every Redraw call goes through this task instead of calling RedrawInner directly.
            // RedrawTask ignores its argument, which is why null is passed.
            redrawReentrancyTask = new KeepLastReentrancyTask<object, object>(RedrawTask);
            // Captures the dispatcher of the thread running the constructor. RedrawTask later
            // marshals RedrawInner onto it, so the manager has to be constructed on the UI thread
            // that owns the visuals.
            redrawInnerDispatcher = Dispatcher.CurrentDispatcher;

            // Caret moves and selection changes do not relayout anything; they only recompute
            // marker opacities through UpdateMarkerState.
            DocumentManager.CaretInfo.OffsetChanged += DocumentManager_OnCaretInfoOnOffsetChanged;
            DocumentManager.SelectionChanged += DocumentManagerOnSelectionChanged;
        }

        private void DocumentManagerOnSelectionChanged(object sender, ValueChangeEventArgs<ISelection> e)
        {
            UpdateMarkerState();
        }

        private void DocumentManager_OnCaretInfoOnOffsetChanged(object sender, ValueChangeEventArgs<CaretOffset> e)
        {
            UpdateMarkerState();
        }

        /// <summary>
        /// 当Style改变
        /// </summary>
        private void DocumentManager_OnStyleChanged(object sender, StyleChangeEventArgs e)
        {
            // Only the style properties listed in AffectArrangePropertyTypes dirty cached
            // geometries. Any other style change still redraws the changed segment but keeps the
            // existing glyph geometry.
            if (Utils.InnerTextContext.AffectArrangePropertyTypes.Contains(e.ChangedProperty))
                DocumentManager.CharsManager.GeometryPool.DirtyGeometriesFromStyleChanged(e);

            TextTracer.Debug("因为样式改变，文本进行重新渲染", "文本渲染");
            Redraw(e.ChangedSegment);
        }

        /// <summary>
        /// 当Document改变
        /// </summary>
        private void DocumentManager_OnDocumentChanged(object sender, CharChangeEventArgs e)
        {
            // Geometries are dirtied first, so UpdateGeometries in the coming redraw rebuilds them
            // for the changed characters.
            DocumentManager.CharsManager.GeometryPool.DirtyGeometriesFromCharChanged(e);
            // The redraw range starts at the change offset and covers the inserted length; e.g.
            // inserting 3 chars at offset 10 gives the segment starting at 10 with length 3.
            Redraw(new SimpleSegment(e.Offset, e.InsertLength));
        }

        private void DocumentManager_OnArrangingTypeChanged(object sender, ValueChangeEventArgs<ArrangingType> e)
        {
            // Converts cached geometries from the old arrangement to the new one instead of
            // dirtying them, then recomputes extensional char sizes.
            DocumentManager.CharsManager.GeometryPool.CorrectGeometry(DocumentManager.CharsManager, e.OldValue,
                e.NewValue);

            DocumentManager.UpdateExtensionalCharsSize();
        }

        /// <summary>
        /// 重绘
        /// </summary>
        internal void Redraw()
        {
            // Full-document range: offset 0 over CharCount characters.
            Redraw(new SimpleSegment(0, DocumentManager.CharsManager.CharCount));
        }

        internal void Redraw(ISegment segment)
        {
            // Paragraphs are marked dead synchronously, before the deferred build runs, so the
            // next build rebuilds them even when several Redraw calls land before it.
            InvalidateParagraphs(segment);

            // Only the latest segment is kept. RedrawInner reads lastSegment when it actually
            // runs, so an earlier Redraw's segment affects only which paragraphs were marked dead,
            // not the range passed to BuildParagraphs.
            lastSegment = segment;
            // Not awaited. Redraw returns before any layout happens, so Paragraphs still holds the
            // previous build when it returns.
            redrawReentrancyTask.InvokeAsync(null);
        }

        /// <summary>
        /// 重置渲染管理器
        /// <para>1. 会导致全文的其他语言Geometry变化。所以需要重新Arrange。</para>
        /// </summary>
        private async Task<object> RedrawTask(object parameter)
        {
            // 因为RedrawInner方法会修改段落，所以需要调度到UI线程执行。
            await redrawInnerDispatcher.InvokeAsync(RedrawInner, DispatcherPriority.Render);
            // Returns null because the caller of the reentrancy task discards its result.
            return null;
        }

        /// <summary>
        /// 控制是否开启渲染
        /// </summary>
        public bool IsRedrawEnabled
        {
            get => _isRedrawEnabled;
            set => _isRedrawEnabled = value;
        }

        /// <summary>
        /// 实际重绘。会修改UI属性，需在原始UI线程调用
        /// </summary>
        private void RedrawInner()
        {
            // When disabled, queued and forced redraws both stop here. Paragraphs already marked
            // dead stay dead and are rebuilt by the next enabled redraw.
            if (!IsRedrawEnabled)
            {
                TextTracer.Debug($"因为{nameof(RenderManager)}.IsEnableRedraw" + $"为false因此跳过本次渲染",
                    nameof(RenderManager));
                return;
            }

            // Rebuilds dirty char geometry before the width calculation and layout read it.
            UpdateGeometries();

            var renderWidth = GetRenderWidth();

            // Uses the stored lastSegment, so paragraphs that are dead but still exist can rebuild
            // starting from the line the segment touches.
            var paragraphLayoutData = BuildParagraphs(lastSegment, renderWidth);
            RenderCompleted?.Invoke(this, paragraphLayoutData);
            UpdateMarkerState();
        }

        /// <summary>
        /// Picks the wrap width. When width is not sized to content, lines wrap at the editor size
        /// along the line direction: EditorWidth horizontally, EditorHeight vertically. When width
        /// is sized to content and some paragraph is not left-aligned, Justify is turned into Left
        /// and the width becomes the widest one-line layout plus 0.001. Otherwise it stays at
        /// InnerTextContext.MaxWidth. It is then coerced between min and max bounds.
        /// </summary>
        internal double GetRenderWidth()
        {
            var renderWidth = InnerTextContext.MaxWidth;
            if (DocumentManager.SizeToContent != SizeToContent.Width &&
                DocumentManager.SizeToContent != SizeToContent.WidthAndHeight)
            {
                renderWidth = DocumentManager.ArrangingType == ArrangingType.Horizontal
                    ? DocumentManager.EditorWidth
                    : DocumentManager.EditorHeight;
            }
            else if (DocumentManager.PropertyManager.ParagraphProperties.Any(x =>
                         DocumentManager.PropertyManager.ParagraphPropDic[x].TextAlignment !=
                             TextAlignment.Left))
            {
                // Mutates the stored paragraph properties: every Justify paragraph becomes Left
                // before measuring, and the change stays in ParagraphPropDic after this call.
                DocumentManager.PropertyManager.ParagraphPropDic.ForEach(x =>
                {
                    if (x.Value.TextAlignment == TextAlignment.Justify) x.Value.TextAlignment = TextAlignment.Left;
                });
                // Lays every paragraph out at MaxWidth and takes the widest; the added 0.001 puts
                // the width just above that measurement.
                renderWidth = CalcDocumentWidthRenderInOneLine() + 0.001d;
            }

            // A NaN editor size is turned into 0 before coercion.
            renderWidth = double.IsNaN(renderWidth) ? 0 : renderWidth;

            // The upper bound defaults to the computed width itself and the lower bound to 1.
            // MaxWidth/MinWidth, or MaxHeight/MinHeight for vertical text, replace them only when
            // they are not NaN.
            var maxCoerce = renderWidth;
            var minCoerce = 1.0d;
            // Vertical and Mongolian layouts wrap along the height, so their limits come from
            // MaxHeight and MinHeight.
            if (DocumentManager.ArrangingType == ArrangingType.Horizontal)
            {
                if (!double.IsNaN(DocumentManager.MaxWidth))
                {
                    maxCoerce = DocumentManager.MaxWidth;
                }

                if (!double.IsNaN(DocumentManager.MinWidth))
                {
                    minCoerce = DocumentManager.MinWidth;
                }
            }
            else
            {
                if (!double.IsNaN(DocumentManager.MaxHeight))
                {
                    maxCoerce = DocumentManager.MaxHeight;
                }

                if (!double.IsNaN(DocumentManager.MinHeight))
                {
                    minCoerce = DocumentManager.MinHeight;
                }
            }

            renderWidth = CoerceCorrect.CoerceValue(renderWidth, minCoerce, maxCoerce);
            return renderWidth;
        }

        /// <summary>
        /// 强制重绘
        /// </summary>
        internal void ForceRedraw()
        {
            ForceRedraw(new SimpleSegment(0, DocumentManager.CharsManager.CharCount));
        }

        /// <summary>
        /// 强制重绘指定范围段落。含死区渲染。
        /// </summary>
        internal void ForceRedraw(ISegment segment)
        {
            // Invalidates the same way as Redraw, but the build runs synchronously on the calling
            // thread, so callers must already be on the UI thread. IsRedrawEnabled still applies.
            InvalidateParagraphs(segment);
            lastSegment = segment;
            RedrawInner();
        }

        /// <summary>
        /// Walks the paragraph tree in order and returns one layout data entry per paragraph. A
        /// live paragraph reuses its cached layout data with a refreshed marker. A dead one
        /// rebuilds from the line the segment touches. A paragraph not seen before is created and
        /// fully built. Afterwards every paragraph is marked alive and document size is recomputed.
        /// Markers, lines and VisualTop are then set in that order, since the VisualTop pass shifts
        /// the marker bounds written by the marker pass.
        /// </summary>
        private List<ParagraphLayoutData> BuildParagraphs(ISegment segment, double renderWidth)
        {
            // Marker and indent data is recomputed for every paragraph on each build, reused ones
            // included. The dictionary is keyed by 1-based paragraph number.
            var paragraphsPreData = PreParagraphDatas();
            var paragraphLayoutData = new List<ParagraphLayoutData>();
            var newParagraphsList = new List<ParagraphBase>();
            var currentNode = DocumentManager.CharsManager.ParagraphTree.First();
            while (currentNode != null)
            {
                // Linear lookup among the previous build's paragraphs that skips deleted nodes; it
                // returns null for a paragraph number never built.
                var paragraph = GetParagraphByParagraphNumber(currentNode.ParagraphNumber);
                ParagraphBase newParagraph = null;
                // 如果该段落已经创建，则减少数量的创建
                if (paragraph != null)
                {
                    // Each found paragraph gets fresh marker and indent data before its layout
                    // data is used.
                    paragraph.ParagraphTextBeforeData = paragraphsPreData[currentNode.ParagraphNumber];
                    if (paragraph.IsAlive)
                    {
                        newParagraph = paragraph;
                        // A live paragraph keeps its cached layout data; only the marker visual is
                        // swapped for the one just built in PreParagraphDatas.
                        paragraphVisualMappingCache[newParagraph].MarkerVisual =
                            paragraphsPreData[currentNode.ParagraphNumber].MarkerCharVisual;
                        paragraphLayoutData.Add(paragraphVisualMappingCache[newParagraph]);
                    }
                    else if (!paragraph.ParagraphNode.IsDeleted)
                    {
                        // The segment overload of BuildRenderData returns the index of the first
                        // line to redraw, which is handed on to the layout data generator.
                        var startRedrawLineIndex = paragraph.BuildRenderData(segment, renderWidth);
                        var data = GenerateParagraphLayoutDataFromParagraph(paragraph, startRedrawLineIndex);
                        paragraphLayoutData.Add(data);
                        newParagraph = paragraph;
                    }
                }
                // 如果段落还没有创建，则新建段落
                else
                {
                    newParagraph = CreateParagraph(currentNode);
                    newParagraph.ParagraphTextBeforeData = paragraphsPreData[currentNode.ParagraphNumber];
                    newParagraph.BuildRenderData(renderWidth);
                    var data = GenerateParagraphLayoutDataFromParagraph(newParagraph);
                    paragraphLayoutData.Add(data);
                }

                currentNode = currentNode.NextNode;
                // Appending in tree order keeps index i of the new list aligned with index i of
                // paragraphLayoutData.
                newParagraphsList.Add(newParagraph);
            }

            SetParagraphs(newParagraphsList);
            // 更新ExtensionalChar的渲染数据
            UpdateExtensionalCharVisual();

            // 将所有段落（含死区段落）设置为活段落
            Paragraphs.ForEach(x => { x.IsAlive = true; });

            // Runs after SetParagraphs, so the sizes come from the new list.
            BuildDocumentHeightAndWidth();

            // Marker effects and positions are set before UpdateVisualTop, which then adds each
            // paragraph's offset to those marker bounds.
            HandleMarker(paragraphLayoutData);
            ArrangeLineVisual(paragraphLayoutData);
            UpdateVisualTop(paragraphLayoutData);
            UpdateCharVisualMappingCache();

            return paragraphLayoutData;
        }


        /// <summary>
        /// Height stacks paragraphs along the flow direction, and width is the widest paragraph.
        /// E.g. VisualHeights 20, 30, 25 and VisualWidths 300, 420, 180 give 75 by 420.
        /// </summary>
        private void BuildDocumentHeightAndWidth()
        {
            DocumentHeight = Paragraphs.Sum(x => x.VisualHeight);
            DocumentWidth = Paragraphs.Max(x => x.VisualWidth);
        }

        /// <summary>
        /// 更新ExtensionalChar的渲染数据
        /// </summary>
        private void UpdateExtensionalCharVisual()
        {
            // Updates every ExtensionalChar in the document, not only those in rebuilt paragraphs.
            DocumentManager.CharsManager.Chars.OfType<ExtensionalChar>().ForEach(c => { c.UpdateRender(); });
        }

        /// <summary>
        /// 将线段按照方向排布
        /// </summary>
        private void ArrangeLineVisual(List<ParagraphLayoutData> paragraphLayoutData)
        {
            for (var index = 0; index < paragraphLayoutData.Count; index++)
            {
                var textBeforeData = Paragraphs[index].ParagraphTextBeforeData;
                var lines = paragraphLayoutData[index].Lines;
                for (var k = 0; k < lines.Count; k++)
                {
                    if (DocumentManager.ArrangingType == ArrangingType.Horizontal)
                    {
                        double lineWidth;
                        if (k == 0)
                        {
                            lineWidth = lines[k].LineRenderData.Width -
                                        textBeforeData.FirstLineTextIndent;
                            lines[k].StartArrangeOffset = textBeforeData.FirstLineTextIndent;
                        }
                        else
                        {
                            lineWidth =
                                lines[k].LineRenderData.Width - textBeforeData.NotFirstLineTextIndent;
                            lines[k].StartArrangeOffset = textBeforeData.NotFirstLineTextIndent;
                        }

                        lines[k].Width = lineWidth;
                        lines[k].Height = lines[k].LineRenderData.Height;
                        // An infinite line width would give an infinite arrange size, so it
                        // becomes 0. A negative width left after a large indent is also clamped to
                        // 0.
                        if (double.IsInfinity(lineWidth))
                        {
                            lineWidth = 0;
                        }

                        lineWidth = lineWidth < 0 ? 0 : lineWidth;
                        lines[k].Arrange(new Rect(new Point(),
                            new Size(lineWidth, lines[k].LineRenderData.Height)));
                    }
                    else
                    {
                        // In vertical arrangements the roles swap: the line's thickness,
                        // LineRenderData.Height, goes into Width, and its length minus the indent
                        // becomes Height. A negative length is arranged as 0.
                        double lineHeight;
                        if (k == 0)
                        {
                            lineHeight = lines[k].LineRenderData.Width -
                                         textBeforeData.FirstLineTextIndent;
                            lines[k].StartArrangeOffset = textBeforeData.FirstLineTextIndent;
                        }
                        else
                        {
                            lineHeight = lines[k].LineRenderData.Width -
                                         textBeforeData.NotFirstLineTextIndent;
                            lines[k].StartArrangeOffset = textBeforeData.NotFirstLineTextIndent;
                        }

                        lines[k].Width = lines[k].LineRenderData.Height;
                        lines[k].Height = lineHeight;
                        lines[k].Arrange(new Rect(new Point(),
                            new Size(lines[k].LineRenderData.Height, lineHeight < 0 ? 0 : lineHeight)));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the effects pass and then the position pass over the same paragraphs. Both passes
        /// skip a paragraph unless it has a non-empty marker property and a marker visual.
        /// </summary>
        private void HandleMarker(List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            HandleMarkerEffects(paragraphLayoutDatas);
            HandleMarkerPosition(paragraphLayoutDatas);
        }

        /// <summary>
        /// For paragraphs whose default run has effects, rebuilds the marker as a text char visual
        /// carrying those effects. It refills the marker's UIElementContainer with the effect
        /// containers first and the marker glyph last, so the glyph is drawn over them. The effect
        /// baseline comes from the first line for horizontal text, or from MarkerFactory for
        /// vertical text.
        /// </summary>
        private void HandleMarkerEffects(List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            var isHorizontal = DocumentManager.ArrangingType == ArrangingType.Horizontal;
            for (var i = 0; i < Paragraphs.Count; i++)
            {
                var paragraphProperty = Paragraphs[i].TargetParagraphProperty;
                var lines = Paragraphs[i].Lines;
                var textBeforeData = Paragraphs[i].ParagraphTextBeforeData;
                if (paragraphProperty.MarkerProperty == null || paragraphProperty.MarkerProperty.IsEmpty() ||
                    textBeforeData.MarkerCharVisual == null)
                {
                    continue;
                }

                if (paragraphProperty.DefaultRunProperty.EffectsArgs.Any())
                {
                    // 拷贝一份RunProperty，防止重复使用的引用问题
                    var markerProperty = paragraphProperty.DefaultRunProperty.Clone();
                    markerProperty = DocumentManager.PropertyManager.GetRenderDefaultRunProperty(markerProperty);

                    // The default char geometry of the marker run serves as the reference for an
                    // empty first line's baseline and, when vertical, for the marker height.
                    var (geometry, size) = TextHelperInner.BuildDefaultCharGeometry(markerProperty);
                    if (!isHorizontal)
                    {
                        // For vertical text the geometry is rotated and its size swapped, so
                        // size.Width afterwards is the extent across the line.
                        geometry = TextHelperInner.CorrectToVerticalGeometry(geometry, size);
                        size = new Size(size.Height, size.Width);
                    }

                    // Same font and colour rules as PreParagraphDatas: a symbol marker uses the
                    // marker font, an auto-numbered marker keeps the paragraph font, and a marker
                    // foreground overrides the run's.
                    markerProperty.FontName = paragraphProperty.MarkerProperty.FontName;
                    if (paragraphProperty.MarkerProperty.AutoNumber != null)
                        markerProperty.FontName = paragraphProperty.DefaultRunProperty.FontName;
                    if (paragraphProperty.MarkerProperty.Foreground != null)
                        markerProperty.Foreground = paragraphProperty.MarkerProperty.Foreground;
                    var height = isHorizontal
                        ? lines[0].DefaultRunBounds.Height
                        : size.Width;
                    var charVisual = MarkerFactory.BuildMarkerTextCharVisual(markerProperty,
                        (TextChar) textBeforeData.MarkerChar, height,
                        DocumentManager.ArrangingType != ArrangingType.Horizontal);

                    var lineBaseline = 0d;
                    if (isHorizontal)
                    {
                        //assumption lines至少有一行

                        var firstLine = lines[0];
                        // An empty first line has no line baseline, so one is derived from the
                        // marker geometry: its bottom, plus 0.8 of the line space unless this is
                        // the first paragraph under FirstLineShrink. E.g. a bottom of 16 with line
                        // space 10 gives 24.
                        if (firstLine.CharVisuals.Count <= 0)
                        {
                            var lineSpace = Paragraphs[i].GetRenderLineSpace(markerProperty);

                            var first = DocumentManager.PropertyManager.LineSpacingStrategy ==
                                        LineSpacingStrategy.FirstLineShrink;
                            if (i == 0 && first)
                            {
                                lineBaseline = geometry.Bounds.Bottom;
                            }
                            else
                            {
                                lineBaseline = geometry.Bounds.Bottom + lineSpace * 0.8;
                            }
                        }
                        else
                        {
                            lineBaseline = firstLine.Baseline;
                        }

                        // Centres the marker on the first line's default run bounds. E.g. run Top
                        // -2, run Height 20 and marker height 12 give 2 + 10 - 6 = 6, which is
                        // added to the baseline.
                        var charTop = -lines[0].DefaultRunBounds.Top + lines[0].DefaultRunBounds.Height / 2.0 -
                                      charVisual.Bounds.Height / 2.0d;
                        lineBaseline += charTop;
                    }
                    else
                    {
                        lineBaseline = MarkerFactory.GetMarkerBaseLine(Paragraphs[i].TargetParagraphProperty,
                            (TextChar) Paragraphs[i].ParagraphTextBeforeData.MarkerChar);
                    }

                    // Builds effect containers for the single marker char against that baseline.
                    var textEffectContainers = TextEffectFactory.GetTextEffectContainers(
                        new List<TextCharVisual> {charVisual}, markerProperty.EffectsArgs, DrawType.TextChar, null,
                        lineBaseline, DocumentManager.ArrangingType);

                    var markerVisual = (UIElementContainer) Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual
                        .CharView;
                    // The container is cleared first, so repeated builds do not stack old effect
                    // layers.
                    markerVisual.Elements.Clear();
                    // 高亮应该绘制在文本之后
                    markerVisual.AddChildren(textEffectContainers);
                    markerVisual.AddChild(Utils.MarkerFactory.CreateMarkerCharVisualContainer(charVisual, markerProperty));
                    // The layout data takes the same CharView, so the rendered marker shows the
                    // new children.
                    paragraphLayoutDatas[i].MarkerVisual.CharView = Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual.CharView;
                }
            }
        }

        /// <summary>
        /// Moves each marker to the first line's default run position. Horizontally, top is that
        /// run's Y, and left is the indent-based X stored by PreParagraphDatas plus the run's X.
        /// Vertically, top adds the run's Y to the marker's own Y. Left is then the gap between the
        /// marker baseline and the first line's baseline, or the default geometry's left edge when
        /// the line has no chars.
        /// </summary>
        private void HandleMarkerPosition(List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            var isHorizontal = DocumentManager.ArrangingType == ArrangingType.Horizontal;
            for (var i = 0; i < Paragraphs.Count; i++)
            {
                if (Paragraphs[i].TargetParagraphProperty.MarkerProperty != null &&
                    !Paragraphs[i].TargetParagraphProperty.MarkerProperty.IsEmpty() &&
                    Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual != null)
                {
                    var top = isHorizontal
                        ? Paragraphs[i].Lines[0].DefaultRunBounds.Y
                        : Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual.Bounds.Y +
                          Paragraphs[i].Lines[0].DefaultRunBounds.Y;
                    double left;
                    if (isHorizontal)
                    {
                        left = Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual.Bounds.X +
                               Paragraphs[i].Lines[0].DefaultRunBounds.X;
                    }
                    else
                    {
                        var markerBaseLine = MarkerFactory.GetMarkerBaseLine(Paragraphs[i].TargetParagraphProperty,
                            (TextChar) Paragraphs[i].ParagraphTextBeforeData.MarkerChar);
                        var (geometry, size) =
                            TextHelperInner.BuildDefaultCharGeometry(Paragraphs[i].TargetParagraphProperty
                                .DefaultRunProperty);
                        geometry = TextHelperInner.CorrectToVerticalGeometry(geometry, size);
                        var cBaseLine = geometry.Bounds.Left;
                        left = Paragraphs[i].Lines[0].CharVisuals.Any()
                            ? Paragraphs[i].Lines[0].Baseline - markerBaseLine
                            : cBaseLine - markerBaseLine;
                    }

                    // The same bounds go to the paragraph's marker visual and to the layout data's
                    // marker, which UpdateVisualTop then shifts.
                    var bounds = new Rect(new Point(left, top),
                        Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual.Bounds.Size);
                    Paragraphs[i].ParagraphTextBeforeData.MarkerCharVisual.Bounds = bounds;
                    paragraphLayoutDatas[i].MarkerVisual.Bounds = bounds;
                }
            }
        }

        /// <summary>
        /// 计算在一行中渲染的宽度
        /// </summary>
        internal double CalcDocumentWidthRenderInOneLine()
        {
            // Lays out throwaway paragraphs at InnerTextContext.MaxWidth and returns the widest
            // VisualWidth. Nothing is stored in Paragraphs or the layout cache. It refreshes
            // geometry itself, so it can be called outside a redraw.
            var renderWidth = InnerTextContext.MaxWidth;
            var currentNode = DocumentManager.CharsManager.ParagraphTree.First();
            UpdateGeometries();
            var paragraphsPreData = PreParagraphDatas();
            var documentWidth = 0d;
            while (currentNode != null)
            {
                var newParagraph = CreateParagraph(currentNode);
                newParagraph.ParagraphTextBeforeData = paragraphsPreData[currentNode.ParagraphNumber];
                newParagraph.BuildRenderData(renderWidth);
                currentNode = currentNode.NextNode;
                documentWidth = Math.Max(documentWidth, newParagraph.VisualWidth);
            }

            return documentWidth;
        }

        /// <summary>
        /// 更新几何缓存
        /// </summary>
        internal void UpdateGeometries()
        {
            try
            {
                // Passes this manager as state to the pool's callback, so each document offset is
                // built by BuildCharGeometryInfo.
                DocumentManager.CharsManager.GeometryPool.UpdateWholeCharGeometriesInfo(this,
                    (renderManager, documentOffset) => renderManager.BuildCharGeometryInfo(documentOffset));
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // An out-of-range failure is rethrown with both counts when the document has more
                // chars than run properties, since each offset's run property is looked up by that
                // offset. Any other case rethrows the original exception unchanged.
                int charCount = DocumentManager.CharsManager.CharCount;
                int propCount = DocumentManager.PropertyManager.RunPropertiesCount;
                if (charCount > propCount)
                {
                    throw new ArgumentException(
                        $"[{nameof(RenderManager)}] {nameof(UpdateGeometries)} CharCount>RunPropertiesCount " +
                        $"CharCount={charCount}" +
                        $";RunPropertiesCount={propCount}", ex
                    );
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Chooses the geometry for one document char. Ligature text gets empty geometry and an
        /// empty size, and other TextChar text gets glyph geometry. Any non-TextChar is cast to
        /// ExtensionalChar and gets empty geometry with its own size.
        /// </summary>
        private CharGeometryInfo BuildCharGeometryInfo(int documentOffset)
        {
            CharGeometryInfo geometryInfo;

            var docChar = DocumentManager.CharsManager.GetCharAt(documentOffset);
            if (docChar is TextChar textChar)
            {
                // 【特殊处理】 解决合并中文兼容符号时的 Geometry。填充空Geometry。不要去生产渲染
                if (TextUtilities.IsLigature(textChar.ToText()))
                {
                    geometryInfo = new CharGeometryInfo(Geometry.Empty, Size.Empty, null);
                }
                else
                {
                    geometryInfo = BuildGeometryInfo(textChar, documentOffset);
                }
            }
            else // (docChar is ExtensionalChar)
            {
                var extensionalChar = ((ExtensionalChar) docChar);
                // 自定义宽度和高度的字形，去除Geometry
                geometryInfo = new CharGeometryInfo(Geometry.Empty, extensionalChar.Size, null);
            }

            return geometryInfo;
        }

        private CharGeometryInfo BuildGeometryInfo(TextChar textChar, int documentOffset)
        {
            // Any FontVariants other than Normal, such as WPF's superscript or subscript, halves
            // the font size on the returned run property; e.g. 20 becomes 10.
            var runProperty = DocumentManager.PropertyManager.GetRenderRunProperty((DocumentOffset) documentOffset);
            if (runProperty.FontVariants != FontVariants.Normal)
            {
                runProperty.FontSize /= 2;
            }

            var (geometry, size, glyphData) = BuildCharGeometry(runProperty, textChar);
            var geometryInfo = new CharGeometryInfo(geometry, size, glyphData);
            // Vertical arrangements always swap width and height. Text that needs rotation is also
            // rotated; other text is centred in the swapped box instead.
            if (DocumentManager.ArrangingType != ArrangingType.Horizontal)
            {
                // 标点符号全部横向渲染
                if (TextUtilities.NeedRotation(textChar.ToText()))
                {
                    // 标点符号要求旋转90度，并微调成类似于宋体竖向的标点
                    geometryInfo.Geometry =
                        TextHelperInner.CorrectToVerticalGeometry(geometryInfo.Geometry, geometryInfo.Size);
                    geometryInfo.Size = new Size(geometryInfo.Size.Height, geometryInfo.Size.Width);
                }
                else
                {
                    // 竖向从上至下，从右向左，必定要交换 `width` `height`
                    geometryInfo.Size = new Size(geometryInfo.Size.Height, geometryInfo.Size.Width);
                    // ！【注意】不支持高度大于宽度。高度大于宽度的时候，会被宽度限制。
                    // 居中处理
                    // TranslateTransform的特性导致TranslateTransform不成功，就不是期望值了

                    var geometryBounds = geometryInfo.Geometry.Bounds;
                    // Centres the glyph inside the swapped box. E.g. a box 10 wide and glyph
                    // bounds 8 wide starting at 1 give a shift of (10 - 8) / 2 - 1 = 0; top uses
                    // the height and Top the same way.
                    var left = (geometryInfo.Size.Width - geometryBounds.Width) / 2 - geometryInfo.Geometry.Bounds.Left;
                    var top = (geometryInfo.Size.Height - geometryBounds.Height) / 2 - geometryBounds.Top;
                    GeometryTransformHelper.TransformTranslate(geometryInfo.Geometry, left, top);
                }
            }

            return geometryInfo;
        }

        /// <summary>
        /// 预计算每个段落共用的部分
        /// </summary>
        internal Dictionary<int, ParagraphTextBeforeData> PreParagraphDatas()
        {
            // Keys are index + 1, matching the 1-based ParagraphNumber used for lookups in
            // BuildParagraphs.
            var paragraphCount = DocumentManager.CharsManager.ParagraphTree.Count();
            var paragraphTextBeforeDatas = new Dictionary<int, ParagraphTextBeforeData>();
            for (var index = 0; index < paragraphCount; index++)
            {
                var paragraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(index);
                var textBeforeData = new ParagraphTextBeforeData();
                if (paragraphProperty.MarkerProperty != null && !paragraphProperty.MarkerProperty.IsEmpty())
                {
                    // 生成MarkerChar的UiElementCharVisual
                    var markerProperty = paragraphProperty.DefaultRunProperty.Clone();
                    markerProperty = DocumentManager.PropertyManager.GetRenderDefaultRunProperty(markerProperty);
                    markerProperty.FontName = paragraphProperty.MarkerProperty.FontName;
                    var markerChar = paragraphProperty.MarkerProperty.MarkerChar;
                    // An auto-numbered marker replaces the static marker char with the number for
                    // this paragraph index and goes back to the paragraph font.
                    if (paragraphProperty.MarkerProperty.AutoNumber != null)
                    {
                        markerChar = MarkerFactory.GetCurrentAutoNumber(DocumentManager.CharsManager,
                            DocumentManager.PropertyManager, index);
                        markerProperty.FontName = paragraphProperty.DefaultRunProperty.FontName;
                    }

                    // An empty marker text throws only when debugging. Otherwise the paragraph is
                    // stored without a marker and the loop moves on to the next index.
                    if (string.IsNullOrEmpty(markerChar.ToText()))
                    {
                        if (DebuggingProperties.IsDebug)
                        {
                            throw new ArgumentException(
                                @"项目符号获取到的文本是空文本，请确定存储数据是否正确。请将张三拉过来你旁边。仅调试下抛出");
                        }

                        // The empty-marker branch computes the indent with a marker width of 0 and
                        // stores no MarkerChar or MarkerCharVisual, so the marker passes skip this
                        // paragraph.
                        var (emptyMarkerFirstTextIndent, _) = TextHelperInner.CalculateIndent(paragraphProperty, 0);
                        textBeforeData.FirstLineTextIndent = emptyMarkerFirstTextIndent;
                        textBeforeData.NotFirstLineTextIndent = paragraphProperty.MarginLeft;
                        paragraphTextBeforeDatas.Add(index + 1, textBeforeData);
                        continue;
                    }

                    if (paragraphProperty.MarkerProperty.Foreground != null)
                        markerProperty.Foreground = paragraphProperty.MarkerProperty.Foreground;

                    var isVertical = DocumentManager.ArrangingType != ArrangingType.Horizontal;

                    // The marker's height comes from the default char size of the paragraph's
                    // default run, not from the marker font.
                    var defaultSize = TextHelperInner.BuildDefaultCharSize(paragraphProperty.DefaultRunProperty);

                    var defaultHeight = defaultSize.Height;

                    // 竖向的时候需要调换宽高
                    var markerVisual =
                        MarkerFactory.BuildMarkerCharVisual(markerProperty, markerChar, defaultHeight, isVertical);

                    //牵扯到了weight 还有font matrix的计算 先选用measure拿到宽度
                    var width = !isVertical ? markerVisual.Bounds.Width : markerVisual.Bounds.Height;

                    // CalculateIndent gets the marker's extent along the line, its width
                    // horizontally or its height vertically. It returns the first-line text indent
                    // and the offset used to place the marker.
                    var (firstTextIndent, indent) =
                        TextHelperInner.CalculateIndent(paragraphProperty, width);
                    textBeforeData.FirstLineTextIndent = firstTextIndent;
                    // That offset goes on Y for vertical text and on X for horizontal text;
                    // HandleMarkerPosition later adds the first line's run position to it.
                    markerVisual.Bounds = isVertical
                        ? new Rect(new Point(0, indent), markerVisual.Bounds.Size)
                        : new Rect(new Point(indent, 0), markerVisual.Bounds.Size);
                    textBeforeData.MarkerChar = markerChar;
                    textBeforeData.MarkerCharVisual = markerVisual;
                }
                else
                {
                    var (firstTextIndent, indent) = TextHelperInner.CalculateIndent(paragraphProperty, 0);
                    textBeforeData.FirstLineTextIndent = firstTextIndent;
                }

                // Continuation lines indent by MarginLeft, with or without a marker.
                textBeforeData.NotFirstLineTextIndent = paragraphProperty.MarginLeft;

                paragraphTextBeforeDatas.Add(index + 1, textBeforeData);
            }

            return paragraphTextBeforeDatas;
        }

        /// <summary>
        /// Stacks paragraphs along the flow direction from an alignment offset. The offset applies
        /// only when height is not sized to content (Manual or Width), and vertical and Mongolian
        /// layouts measure it against EditorWidth.
        /// </summary>
        private void UpdateVisualTop(List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            var currentParagraphsHeight = Paragraphs.Sum(x => x.VisualHeight);
            var yOffset = 0d;

            if (DocumentManager.SizeToContent == SizeToContent.Manual ||
                DocumentManager.SizeToContent == SizeToContent.Width)
            {
                var editorHeight = DocumentManager.ArrangingType == ArrangingType.Horizontal
                    ? DocumentManager.EditorHeight
                    : DocumentManager.EditorWidth;
                yOffset = GetVerticalAlignOffset(currentParagraphsHeight, editorHeight);
            }

            // 根据排列类型去确定偏移量
            switch (DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                {
                    HandlerHorizontal(paragraphLayoutDatas, currentParagraphsHeight, yOffset);
                    break;
                }
                case ArrangingType.Vertical:
                {
                    HandlerVertical(paragraphLayoutDatas, currentParagraphsHeight, yOffset);
                    break;
                }
                case ArrangingType.Mongolian:
                {
                    HandlerMongolian(paragraphLayoutDatas, currentParagraphsHeight, yOffset);
                    break;
                }
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 处理蒙文布局VisualTop
        /// </summary>
        /// <param name="paragraphLayoutDatas"></param>
        /// <param name="currentParagraphsHeight"></param>
        /// <param name="yOffset"></param>
        private void HandlerMongolian(List<ParagraphLayoutData> paragraphLayoutDatas, double currentParagraphsHeight,
            double yOffset)
        {
            // A paragraph after the first is placed at the running offset plus its own
            // ParagraphBefore, while the running offset itself grows only by each VisualHeight.
            // E.g. heights 40 and 50, a second ParagraphBefore of 8 and start 0 give tops 0 and
            // 48. The marker moves along X by the same top.
            for (var i = 0; i < paragraphLayoutDatas.Count; i++)
            {
                var p = i == 0
                    ? 0
                    : paragraphLayoutDatas[i].ParagraphBefore;

                var newYOffset = yOffset + p; //重置yOffset，加上段距
                Paragraphs[i].VisualTop = newYOffset;
                paragraphLayoutDatas[i].VisualTop = newYOffset;
                // 引导线不受VisualTopOffset影响
                if (paragraphLayoutDatas[i].MarkerVisual != null)
                {
                    var x = paragraphLayoutDatas[i].MarkerVisual.Bounds.X + newYOffset;
                    var y = paragraphLayoutDatas[i].MarkerVisual.Bounds.Y;
                    paragraphLayoutDatas[i].MarkerVisual.Bounds =
                        new Rect(new Point(x, y), paragraphLayoutDatas[i].MarkerVisual.Bounds.Size);
                }

                yOffset += Paragraphs[i].VisualHeight; //靠近上边界是默认0不偏移
            }
        }

        /// <summary>
        /// 处理横向排版的VisualTop
        /// </summary>
        private void HandlerHorizontal(List<ParagraphLayoutData> paragraphLayoutDatas, double currentParagraphsHeight,
            double yOffset)
        {
            // Here VisualTop is the plain running offset, and ParagraphBefore is applied only to
            // the marker's Y. E.g. heights 40 and 50 from 0 give tops 0 and 40; with a second
            // ParagraphBefore of 8, that paragraph's marker moves down by 48.
            for (var i = 0; i < Paragraphs.Count; i++)
            {
                //设置段落基准点
                var p = i == 0
                    ? 0
                    : paragraphLayoutDatas[i].ParagraphBefore;
                var newYOffset = yOffset; //重置yOffset
                Paragraphs[i].VisualTop = newYOffset;
                paragraphLayoutDatas[i].VisualTop = newYOffset;
                // 引导线不受VisualTopOffset影响
                if (paragraphLayoutDatas[i].MarkerVisual != null)
                {
                    var top = paragraphLayoutDatas[i].MarkerVisual.Bounds.Y + newYOffset + p;
                    var left = paragraphLayoutDatas[i].MarkerVisual.Bounds.X;
                    paragraphLayoutDatas[i].MarkerVisual.Bounds =
                        new Rect(new Point(left, top), paragraphLayoutDatas[i].MarkerVisual.Bounds.Size);
                }

                yOffset += Paragraphs[i].VisualHeight; //靠近上边界是默认0不偏移
            }
        }

        /// <summary>
        /// 处理竖向排版的VisualTop
        /// </summary>
        private void HandlerVertical(List<ParagraphLayoutData> paragraphLayoutDatas, double currentParagraphsHeight,
            double yOffset)
        {
            for (var i = 0; i < paragraphLayoutDatas.Count; i++)
            {
                var p = i == 0
                    ? 0
                    : paragraphLayoutDatas[i].ParagraphBefore;
                //预先设置一下Top
                var newYOffset = yOffset + p; //重置yOffset，加上段距
                Paragraphs[i].VisualTop = newYOffset;
                paragraphLayoutDatas[i].VisualTop = newYOffset;
                // 引导线不受VisualTopOffset影响
                if (paragraphLayoutDatas[i].MarkerVisual != null)
                {
                    //要减去段景，因为此段的起点是左上角，而marker的锚点是右上角导致起点为段前的起点
                    //负数以为着从每一行的起始点位置去计算offset
                    var x = -paragraphLayoutDatas[i].Lines[0].Width - newYOffset +
                            paragraphLayoutDatas[i].MarkerVisual.Bounds.X;
                    var y = paragraphLayoutDatas[i].MarkerVisual.Bounds.Y;
                    paragraphLayoutDatas[i].MarkerVisual.Bounds =
                        new Rect(new Point(x, y), paragraphLayoutDatas[i].MarkerVisual.Bounds.Size);
                }

                yOffset += Paragraphs[i].VisualHeight; //靠近上边界是默认0不偏移
            }
        }

        /// <summary>
        /// E.g. editor 500 and text 300 give 100 for Center and 200 for Bottom. Text of 600 would
        /// give -50 or -100, and the Top case clamps both to 0.
        /// </summary>
        private double GetVerticalAlignOffset(double currentParagraphsHeight, double editorHeight)
        {
            var yOffset = 0d;
            // 处理垂直方向的Alignment偏移
            switch (DocumentManager.TextVerticalAlignment)
            {
                case VerticalAlignment.Center:
                {
                    // 仅这种情况需要修正垂直排版
                    //Math.Max(MinValue 文字高度已经大于 编辑器高度)
                    yOffset = (editorHeight - currentParagraphsHeight) / 2;
                    goto case VerticalAlignment.Top;
                }
                case VerticalAlignment.Bottom:
                {
                    //Math.Max(MinValue 文字高度已经大于 编辑器高度)
                    yOffset = (editorHeight - currentParagraphsHeight);
                    goto case VerticalAlignment.Top;
                }
                case VerticalAlignment.Top:
                {
                    // Clamping keeps text taller than the editor pinned to the start; plain Top
                    // keeps the initial 0.
                    yOffset = Math.Max(yOffset, 0);
                    break;
                }
                default:
                    // Stretch and any other alignment throw.
                    throw new InvalidOperationException();
            }

            return yOffset;
        }

        private void UpdateCharVisualMappingCache()
        {
            Paragraphs.ForEach(x =>
            {
                if (!paragraphVisualMappingCache.ContainsKey(x))
                {
                    paragraphVisualMappingCache.Remove(x);
                }
            });
        }

        private ParagraphLayoutData GenerateParagraphLayoutDataFromParagraph(ParagraphBase paragraph,
            int startRedrawLineIndex = 0)
        {
            var cacheProvider = paragraphVisualMappingCache;
            var arrangingType = DocumentManager.ArrangingType;
            var generatorContext = new ParagraphLayoutDataGenerator.GeneratorContext
            {
                Paragraph = paragraph,
                StartRedrawLineIndex = startRedrawLineIndex,
                ArrangingType = arrangingType,
                ParagraphVisualMappingCache = cacheProvider
            };
            return ParagraphLayoutDataGenerator.GenerateParagraphLayoutDataFromParagraph(generatorContext);
        }

        [NotNull]
        internal ParagraphBase CreateParagraph(ParagraphNode paragraphNode)
        {
            // One paragraph subclass per arrangement, each handed this manager as its
            // ITextGeometryRender; an unknown arrangement throws.
            return DocumentManager.ArrangingType switch
            {
                ArrangingType.Horizontal => new HorizontalParagraph(DocumentManager.CharsManager,
                    DocumentManager.PropertyManager, paragraphNode, this),
                ArrangingType.Vertical => new VerticalParagraph(DocumentManager.CharsManager,
                    DocumentManager.PropertyManager, paragraphNode, this),
                ArrangingType.Mongolian => new MongolianParagraph(DocumentManager.CharsManager,
                    DocumentManager.PropertyManager, paragraphNode, this),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// 标记指定区域内的段落失效。
        /// 强制重绘会导致 已创建段落 和 全文死区段落 失效
        /// </summary>
        /// <param name="segment"></param>
        private void InvalidateParagraphs(ISegment segment)
        {
            // 垂直对齐、段落对齐向的没有idleOffset，需要全文渲染
            if (DocumentManager.TextVerticalAlignment != VerticalAlignment.Top ||
                DocumentManager.PropertyManager.ParagraphProperties.Any(x =>
                    DocumentManager.PropertyManager.ParagraphPropDic[x].TextAlignment != TextAlignment.Left))
            {
                segment = new SimpleSegment(0, DocumentManager.CharsManager.CharCount);
            }

            // Deleted nodes are always marked dead. Other paragraphs die when
            // TextHelperInner.IsSegmentInvalid flags their range, from StartOffset over Length,
            // against the segment. Only the currently stored list is walked.
            for (var index = 0; index < Paragraphs.Count; index++)
            {
                var node = Paragraphs[index].ParagraphNode;
                if (node.IsDeleted)
                {
                    Paragraphs[index].IsAlive = false;
                }
                else if (TextHelperInner.IsSegmentInvalid(new SimpleSegment(node.StartOffset, node.Length), segment))
                {
                    if (Paragraphs.Count > index)
                    {
                        Paragraphs[index].IsAlive = false;
                    }
                }
            }
        }

        internal CaretOffset GetCaretOffsetByPosition(Point controlPosition)
        {
            // Converts a control point into the hit paragraph's local coordinates by subtracting
            // its VisualTop along the flow axis. Vertical layouts mirror X from the right edge
            // first: e.g. EditorWidth 600, X 500 and VisualTop 60 give a local X of 40.
            var paragraph = GetParagraphByPosition(controlPosition);
            var point = new Point(controlPosition.X, controlPosition.Y);
            switch (DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                {
                    point.Y = controlPosition.Y - paragraph.VisualTop;
                    break;
                }
                case ArrangingType.Vertical:
                {
                    point.X = DocumentManager.EditorWidth - controlPosition.X - paragraph.VisualTop;
                    break;
                }
                case ArrangingType.Mongolian:
                {
                    point.X = controlPosition.X - paragraph.VisualTop;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(DocumentManager.ArrangingType),
                        $"the arraingtype is not validate");
            }

            return paragraph.GetCaretOffsetByParagraphPosition(point);
        }

        /// <summary>
        /// 游标卡尺一样的矩形
        /// </summary>
        internal Rect GetRunBoundsByDocumentOffset(DocumentOffset documentOffset)
        {
            // Only Offset is set; every other CaretOffset member keeps its default.
            var caretOffset = new CaretOffset {Offset = (int) documentOffset};
            return GetRunBoundsByCaretOffset(caretOffset);
        }

        /// <summary>
        /// 游标卡尺一样的矩形，计算用。
        /// The gap between two paragraphs，the marker synchronizes with the paragraph.
        /// </summary>
        internal Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            var paragraph = GetParagraphByCaretOffset(caretOffset);
            var result = paragraph.GetRunBoundsByCaretOffset(caretOffset);
            // The padding adds ParagraphAfter unless this is the last paragraph and
            // ParagraphBefore unless it is the first; e.g. a middle paragraph with 6 after and 4
            // before gets 10.
            var size = DocumentManager.CharsManager.ParagraphTree.Count() == paragraph.ParagraphNode.ParagraphNumber
                ? 0d
                : paragraph.TargetParagraphProperty.ParagraphAfter;
            size += paragraph.ParagraphNode.ParagraphNumber == 1 ? 0d : paragraph.TargetParagraphProperty.ParagraphBefore;
            switch (DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                {
                    return TextHelperInner.OffsetRect(result, 0, paragraph.VisualTop);
                }
                case ArrangingType.Vertical:
                {
                    // Vertical bounds are mirrored from the right edge: e.g. EditorWidth 600,
                    // VisualTop 60, VisualHeight 100 and padding 10 shift the rect by 450 on X.
                    return TextHelperInner.OffsetRect(result,
                        DocumentManager.EditorWidth - paragraph.VisualTop - paragraph.VisualHeight + size, 0);
                }
                case ArrangingType.Mongolian:
                {
                    return TextHelperInner.OffsetRect(result, paragraph.VisualTop, 0);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(DocumentManager.ArrangingType),
                        $"the arraingtype is not validate");
            }
        }

        /// <summary>
        /// 获取该顶点的方向
        /// </summary>
        /// <param name="caretOffset"></param>
        /// <returns></returns>
        internal FlowDirection GetRunDirectionByCaretOffset(CaretOffset caretOffset)
        {
            var paragraph = GetParagraphByCaretOffset(caretOffset);
            return paragraph.GetRunDirectionByCaretOffset(caretOffset);
        }

        internal DocumentOffset GetDocumentOffsetByPositionFromRunBounds(Point position)
        {
            var paragraph = GetParagraphByPosition(position);
            // Point is a struct parameter, so mirroring X for vertical text changes only this
            // local copy. VisualTop is not subtracted on this path.
            if (DocumentManager.ArrangingType == ArrangingType.Vertical)
            {
                position.X = DocumentManager.EditorWidth - position.X;
            }

            return paragraph.GetDocumentOffsetByPositionFromRunBounds(position);
        }

        [CanBeNull]
        internal ParagraphBase GetParagraphByParagraphNumber(int paragraphNumber)
        {
            foreach (var paragraph in Paragraphs)
            {
                if (paragraph.ParagraphNode.IsDeleted)
                {
                    continue;
                }

                if (paragraphNumber == paragraph.ParagraphNode.ParagraphNumber)
                {
                    return paragraph;
                }
            }

            return null;
        }

        internal ParagraphBase GetParagraphByCaretOffset(CaretOffset caretOffset)
        {
            // The node that contains the offset decides the index, normally its 1-based
            // ParagraphNumber minus 1. A caret flagged as at a paragraph start with an offset
            // other than -1 picks the following paragraph instead. E.g. node number 2 gives index
            // 1, or index 2 at a paragraph start.
            var node = DocumentManager.CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(
                (DocumentOffset) caretOffset.Offset);
            int hitParagraphIndex;
            if (!caretOffset.IsAtParagraphStart || caretOffset.Offset == -1)
            {
                hitParagraphIndex = node.ParagraphNumber - 1;
            }
            else
            {
                hitParagraphIndex = node.ParagraphNumber;
            }

            if (hitParagraphIndex < Paragraphs.Count)
            {
                return Paragraphs[hitParagraphIndex];
            }

            // An index one past the end falls back to the last paragraph; anything further throws
            // with the counts in the message.
            if (hitParagraphIndex == Paragraphs.Count)
            {
                return Paragraphs.Last();
            }

            throw new ArgumentOutOfRangeException(
                $"传入的光标无法命中到正确的段落中 {nameof(Paragraphs)}.Count={Paragraphs.Count} HitParagraphIndex={hitParagraphIndex} CaretOffset={caretOffset.Offset} IsAtParagraphStart={caretOffset.IsAtParagraphStart}");
        }

        /// <summary>
        /// 通过点获取到对应的段
        /// </summary>
        /// <param name="controlPosition">控件内的坐标</param>
        /// <returns>hit到的段 有可能位于下方死区</returns>
        internal ParagraphBase GetParagraphByPosition(Point controlPosition)
        {
            ParagraphBase paragraph;
            switch (DocumentManager.ArrangingType)
            {
                // A coordinate before or at the first top hits the first paragraph. Otherwise the
                // first paragraph whose span strictly contains it wins, and a null result falls
                // back to the last paragraph. E.g. two paragraphs with tops 0 and 40 and heights
                // 40 and 50: Y 10 hits the first, and Y 40 exactly returns the last. The first-top
                // check uses a 0.00001 tolerance.
                case ArrangingType.Horizontal:
                {
                    paragraph = (Math.Abs(controlPosition.Y - Paragraphs.First().VisualTop) <= 0.00001 ||
                                 controlPosition.Y < Paragraphs.First().VisualTop)
                        ? Paragraphs.First()
                        : Paragraphs.Where(vl => controlPosition.Y > vl.VisualTop).FirstOrDefault(vl =>
                            controlPosition.Y < vl.VisualTop + vl.VisualHeight);
                    break;
                }
                case ArrangingType.Vertical:
                {
                    // Vertical compares EditorWidth - X, mirroring from the right, and Mongolian
                    // below compares X directly.
                    paragraph = (DocumentManager.EditorWidth - controlPosition.X < Paragraphs.First().VisualTop)
                        ? Paragraphs.First()
                        : Paragraphs.Where(vl => DocumentManager.EditorWidth - controlPosition.X > vl.VisualTop)
                            .FirstOrDefault(vl =>
                                DocumentManager.EditorWidth - controlPosition.X < vl.VisualTop + vl.VisualHeight);
                    break;
                }
                case ArrangingType.Mongolian:
                {
                    paragraph = (controlPosition.X <= Paragraphs.First().VisualTop)
                        ? Paragraphs.First()
                        : Paragraphs.Where(vl => controlPosition.X > vl.VisualTop)
                            .FirstOrDefault(vl => controlPosition.X < vl.VisualTop + vl.VisualHeight);
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return paragraph ?? Paragraphs.Last();
        }

        /// <summary>
        /// 计算出文档的最小宽度
        /// </summary>
        internal double CalculateDocumentMinWidth()
        {
            // With no stored paragraphs, a synchronous full build runs first, so the same
            // UI-thread requirement as ForceRedraw applies.
            if (!Paragraphs.Any())
            {
                // 表示需要做一次完整的渲染
                ForceRedraw();
            }

            // The document minimum is the largest per-paragraph minimum.
            return Paragraphs.Max(p => CalculateParagraphMinWidth(p));
        }

        /// <summary>
        /// 计算出文档的最小高度，注意不需要缩进
        /// </summary>
        internal double CalculateDocumentMinHeight()
        {
            if (!Paragraphs.Any())
            {
                // 表示需要做一次完整的渲染
                ForceRedraw();
            }

            // Sums every line height of every paragraph, without paragraph spacing.
            return Paragraphs.Sum(p => p.LineRenderData.Sum(x => x.Height));
        }

        // 计算出段落的最小宽度
        private double CalculateParagraphMinWidth(ParagraphBase paragraph)
        {
            // The minimum wrap width for one paragraph is its widest single char along the line
            // (Width horizontally, Height vertically) plus the larger indent. E.g. a widest char
            // of 18 with indents 32 and 0 gives 50. A paragraph with no chars returns just the
            // indent.
            var minWidth = 0d;
            var charVisuals = paragraph.LineRenderData.SelectMany(line => line.CharVisuals).ToList();

            if (charVisuals.Any())
            {
                minWidth = DocumentManager.ArrangingType == ArrangingType.Horizontal
                    ? charVisuals.Max(x => x.Bounds.Width)
                    : charVisuals.Max(x => x.Bounds.Height);
            }

            minWidth += paragraph.ParagraphTextBeforeData.FirstLineTextIndent >
            paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent
                ? paragraph.ParagraphTextBeforeData.FirstLineTextIndent
                : paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent;

            return minWidth;
        }

        /// <summary>
        /// 更新ItemNumber的透明度
        /// </summary>
        internal void UpdateMarkerState()
        {
            if (DocumentManager.IsDocumentBuilding)
            {
                return;
            }

            // Indexes Paragraphs by tree position, so the stored list is expected to cover every
            // tree paragraph. A marker paragraph with text gets full opacity. An empty one gets
            // half opacity only when nothing is selected, the document is editable and the caret
            // offset is one less than its FrontOffset; otherwise it is hidden.
            var paragraphCount = DocumentManager.CharsManager.ParagraphTree.ParagraphCount;
            var opacityList = new Dictionary<int, double>();
            for (var i = 0; i < paragraphCount; i++)
            {
                if (Paragraphs[i].TargetParagraphProperty.MarkerProperty != null &&
                    !Paragraphs[i].TargetParagraphProperty.MarkerProperty.IsEmpty())
                {
                    if (DocumentManager.Selection.IsEmpty)
                    {
                        if (DocumentManager.CharsManager.ParagraphTree.ElementAt(i).Length != 0)
                        {
                            opacityList[i] = MarkerFactory.OriginalMarkerOpacity;
                        }
                        else if (DocumentManager.CaretInfo.CurrentCaretOffset.Offset + 1 ==
                                 DocumentManager.CharsManager.ParagraphTree.ElementAt(i).FrontOffset &&
                                 DocumentManager.IsEditable)
                        {
                            opacityList[i] = MarkerFactory.HalfMarkerOpacity;
                        }
                        else
                        {
                            opacityList[i] = MarkerFactory.HiddenMarkerOpacity;
                        }
                    }
                    else
                    {
                        if (DocumentManager.CharsManager.ParagraphTree.ElementAt(i).Length != 0)
                        {
                            opacityList[i] = MarkerFactory.OriginalMarkerOpacity;
                        }
                        else
                        {
                            opacityList[i] = MarkerFactory.HiddenMarkerOpacity;
                        }
                    }
                }
            }

            OnUpdateMarkerOpacity(opacityList);
        }

        /// <summary>
        /// 获取配列表【该参数的左闭右开区间】内的选中框位置的集合
        /// </summary>
        internal List<Rect> GetBoundsBySegment(ISegment segment)
        {
            var bounds = new List<Rect>();
            foreach (var paragraph in Paragraphs)
            {
                // A non-empty paragraph adds its run rects from TextHelperInner. If its end offset
                // lies inside the segment, a rect EmptyLineSelectionSize thick follows the last
                // collected rect, or a tail rect when none exist: to the right horizontally, below
                // vertically.
                if (paragraph.ParagraphNode.Length != 0)
                {
                    bounds.AddRange(TextHelperInner.GetRunBoundsBySegmentFromParagraph(paragraph, segment,
                        DocumentManager.EditorWidth, false));
                    if (paragraph.ParagraphNode.BehindOffset >= segment.FrontOffset &&
                        paragraph.ParagraphNode.BehindOffset < segment.BehindOffset)
                    {
                        var tailRect = bounds.Count > 0
                            ? bounds.Last()
                            : TextHelperInner.CreateTailRect(DocumentManager.ArrangingType, paragraph,
                                DocumentManager.EditorWidth);
                        var lastParagraphTailRect = DocumentManager.ArrangingType == ArrangingType.Horizontal
                            ? new Rect(tailRect.Right, tailRect.Y, InnerTextContext.EmptyLineSelectionSize,
                                tailRect.Height)
                            : new Rect(tailRect.X, tailRect.Bottom, tailRect.Width,
                                InnerTextContext.EmptyLineSelectionSize);
                        bounds.Add(lastParagraphTailRect);
                    }
                }
                else if (paragraph.ParagraphNode.StartOffset >= segment.FrontOffset &&
                         paragraph.ParagraphNode.StartOffset < segment.BehindOffset &&
                         DocumentManager.SelectionContainsEmptyLine)
                {
                    // An empty paragraph inside the segment gets a tail rect narrowed to
                    // EmptyLineSelectionSize, but only when SelectionContainsEmptyLine is set.
                    var tailRect = TextHelperInner.CreateTailRect(DocumentManager.ArrangingType, paragraph,
                        DocumentManager.EditorWidth);

                    if (DocumentManager.ArrangingType == ArrangingType.Horizontal)
                        tailRect.Width = InnerTextContext.EmptyLineSelectionSize;
                    else
                        tailRect.Height = InnerTextContext.EmptyLineSelectionSize;

                    bounds.Add(tailRect);
                }
            }

            return bounds;
        }

        public TextGeometryRenderResult BuildCharGeometry(RunProperty runProperty, ICharObject textChar)
        {
            // Only TextChar values get glyph geometry here; BuildCharGeometryInfo gives
            // ExtensionalChar an empty geometry instead of calling this.
            if (textChar is not TextChar)
            {
                throw new ArgumentException("Only TextChar Could be Build Geometry");
            }

            return BuildTextGeometry(runProperty, textChar.ToText());
        }

        public TextGeometryRenderResult BuildTextGeometry(RunProperty runProperty, string text)
        {
            // 默认值为true时使用缓存
            if (IsCharGeometryCacheable)
            {
                // Both paths go through TextHelperInner.TextGeometry; the flag only decides
                // whether GetOrBuildTextGeometry or the plain build is used.
                return TextHelperInner.TextGeometry.GetOrBuildTextGeometry(runProperty, text);
            }
            else
            {
                return TextHelperInner.TextGeometry.BuildTextGeometry(runProperty, text);
            }
        }
    }
}
