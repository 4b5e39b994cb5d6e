/*
 * TextArea is the focusable editing surface. It sends typed text through TextInputManager into the
 * DocumentManager, owns the caret, and raises internal events for hyperlinks, copying, dragging,
 * pasting and extension characters. After each render it records where the hit-testable extension
 * character visuals sit, so that HitTestCore can report no hit there. Command, IME and caret
 * support are set up in the constructor. Mouse and keyboard handlers are created only when
 * InitializeUntilEditable runs, which then tells the lazy initializer that the area is editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Core;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Layout;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    public class TextArea : FrameworkElement, ILazyInitialize
    {
        private readonly LazyInitialzer lazyInitialzer = new LazyInitialzer();

        static TextArea()
        {
            // Making every TextArea focusable and a tab stop lets it take keyboard focus and so
            // receive OnTextInput; Local tab navigation keeps Tab cycling among its own children.
            KeyboardNavigation.IsTabStopProperty.OverrideMetadata(
                typeof(TextArea), new FrameworkPropertyMetadata(true));
            FocusableProperty.OverrideMetadata(typeof(TextArea), new FrameworkPropertyMetadata(true));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(
                typeof(TextArea), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        internal TextArea(DocumentManager documentManager, RenderManager renderManager)
        {
            // A null FocusVisualStyle stops WPF drawing its default focus rectangle over the
            // editing surface.
            FocusVisualStyle = null;
            DocumentManager = documentManager;
            RenderManager = renderManager;

            ExtentionContextMenuItems = new List<MenuItem>();

            var _ = new CommandHandler(this);
            // The command handler is held only by the lazy initializer, which drives its later
            // initialization steps.
            lazyInitialzer.Add(_);
            var __ = new ImeSupport(this);
            CaretLayer = new CaretLayer();
            Caret = new CaretManager(documentManager, renderManager, CaretLayer);
            Caret.Show();
            // Keeps the caret's focus flag in step with keyboard focus anywhere inside this
            // element, including its children.
            IsKeyboardFocusWithinChanged += (_, args) => Caret.IsCaretKeyBoardFocusWithin = (bool)args.NewValue;
            lazyInitialzer.Add(CaretLayer);
            textInputManager = new TextInputManager(documentManager);
            renderManager.RenderCompleted += RenderManager_RenderCompleted;
        }

        /// <summary>
        /// Rebuilds the bounds list from scratch after every render, so it only describes the
        /// latest layout; each hit-testable ExtensionCharVisual on each line contributes one
        /// rectangle.
        /// </summary>
        private void RenderManager_RenderCompleted(object sender, List<ParagraphLayoutData> e)
        {
            ExtensionCharVisualBounds.Clear();
            foreach (var paragraphLayoutData in e)
            {
                foreach (var line in paragraphLayoutData.Lines)
                    line.LineRenderData.CharVisuals.OfType<ExtensionCharVisual>().Where(visual => visual.IsHitTestVisible)
                        .ToList()
                        .ForEach(visual =>
                        {
                            // The visual bounds are relative to the line, but HitTestCore receives
                            // points in this element's coordinates, so each rectangle is
                            // translated into TextArea space first.
                            var rect = UIElementTranslateUtils.TranslateRect(line, visual.Bounds, this);
                            ExtensionCharVisualBounds.Add(rect);
                        });
            }
        }

        /// <summary>
        /// Written only by RenderManager_RenderCompleted and read by HitTestCore; it is empty until
        /// the first render completes.
        /// </summary>
        private readonly List<Rect> extensionCharVisualBounds = new List<Rect>();

        private List<Rect> ExtensionCharVisualBounds => extensionCharVisualBounds;

        public void InitializeUntilEditable()
        {
            var _ = new MouseHandler(this);
            var __ = new KeyboardHandler(this);
            lazyInitialzer.NowItIsEditable();
        }

        public void InitializeUntilNotEmpty()
        {
        }

        #region textinput

        private readonly TextInputManager textInputManager;

        /// <summary>
        /// The base handler runs first; if anything has already handled the input it is left alone,
        /// otherwise the text goes to the document and is marked handled so it is not processed
        /// again.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);

            if (e.Handled)
                return;

            TextInputManager.PerformTextInput(e);
            e.Handled = true;
        }

        #endregion

        #region HitTestCore

        /// <summary>
        /// For a recorded rectangle (10,10,20,20) and a hit point (15,15), the result is null, so
        /// the area is not hit and the extension visual can take the input; a point at (50,5)
        /// returns a PointHitTestResult for the area itself.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return ExtensionCharVisualBounds.Any(temp => temp.Contains(hitTestParameters.HitPoint))
                ? null
                : new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        #endregion

        #region 属性

        internal DocumentManager DocumentManager { get; }

        internal RenderManager RenderManager { get; }

        internal CaretManager Caret { get; }

        internal CaretLayer CaretLayer { get; }

        internal List<MenuItem> ExtentionContextMenuItems { get; }

        private TextInputManager TextInputManager => textInputManager;

        #endregion

        #region 包含AddHyperlink、RaiseHyperlink和EditHyperlink三个事件

        internal event EventHandler AddHyperlink;

        internal event InternalHyperlinkHandler EditHyperlink;

        internal event InternalHyperlinkHandler RaiseHyperlink;

        #endregion

        #region 拷贝之前

        internal event EventHandler<RichTextSaveInfo> BeforCopy;

        #endregion

        #region 拖动相关的事件

        internal event EventHandler DragTextStarting;

        internal event EventHandler DragTextCompleted;

        internal event EventHandler DropTextCompleted;

        #endregion

        #region 粘贴相关的事件

        internal event EventHandler PasteNotSupported;

        internal event EventHandler<TextEditorPastingEventArgs> Pasting;

        #endregion

        #region 双击扩展字符事件

        internal event EventHandler<ExtensionalChar> DoubleClickExtensionalChar;
        #endregion

        #region 调用方法

        #region 当添加了文本超链接
        /// <summary>
        /// 添加超链接
        /// </summary>
        public void OnHyperlinkAdded()
        {
            AddHyperlink?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region 当编辑了文本超链接

        public void OnHyperlinkEdited()
        {
            // Uses the first offset of the first hyperlink range in the selection; First throws if
            // the selection contains no hyperlink range, so this must only be called when one
            // exists.
            var interval = HyperlinkHelper.GetSelectionHyperlinkIndexes(this).First().First();
            var args = new InternalHyperlinkEventArgs(
                DocumentManager.PropertyManager.GetRunProperty(interval).Hyperlink);
            EditHyperlink?.Invoke(this, args);
        }

        #endregion

        #region 当能够搜索到点击的一段连续的超链接位置

        internal void OnRaiseHyperlinkByDocumentOffsets(List<int> segment)
        {
            // A null or empty segment raises nothing and marks nothing.
            if (segment == null || !segment.Any()) return;

            var current = segment.First();
            // A negative offset falls back to the default run property of paragraph 0 instead of
            // looking up a run.
            var currentHyperlink = current < 0
                ? DocumentManager.PropertyManager.GetParagraphProperty(0).DefaultRunProperty.Hyperlink
                : DocumentManager.PropertyManager.GetRunProperty(current).Hyperlink;
            if (currentHyperlink != null)
            {
                var args = new InternalHyperlinkEventArgs(currentHyperlink);
                RaiseHyperlink?.Invoke(this, args);
            }

            // The span starts at the first offset and covers Count characters; for offsets
            // [12,13,14] it starts at 12 with length 3. The span is marked as hit even when no
            // hyperlink was found to raise.
            var segments = new SimpleSegment(segment.First(), segment.Count);
            DocumentManager.SetRunProperty(p => p.IsHyperlinkHit = true, segments, PropertyType.Hyperlink);
        }

        #endregion


        #region 当即将拷贝文本

        internal void OnBeforCopy(RichTextSaveInfo saveInfo)
        {
            BeforCopy?.Invoke(this, saveInfo);
        }

        #endregion

        #region 当即将拖动文本

        /// <summary>
        /// Like the other On methods here, this raises its event with the TextArea as sender and
        /// does nothing when there are no subscribers.
        /// </summary>
        internal void OnDragTextStarting()
        {
            DragTextStarting?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        #region 当拖动文本执行完毕

        internal void OnDragTextCompleted()
        {
            DragTextCompleted?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region 当拖放文本执行完毕

        internal void OnDropTextCompleted()
        {
            DropTextCompleted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region 当不支持粘贴

        internal void OnPasteNotSupported()
        {
            PasteNotSupported?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region 当即将粘贴

        internal void OnPasting(TextEditorPastingEventArgs e)
        {
            Pasting?.Invoke(this, e);
        }

        #endregion

        #region 添加上下文菜单项

        internal void AddContextMenuItem(MenuItem item)
        {
            // An item is skipped if one of the same type with the same Header is already listed;
            // Header is typed object, so == compares references, not string contents.
            if (ExtentionContextMenuItems.Any(x => x.GetType() == item.GetType() && x.Header == item.Header)) return;
            ExtentionContextMenuItems.Add(item);
        }

        #endregion

        #region 当双击了扩展字符

        internal void OnDoubleClickExtensionalChar(ExtensionalChar textChar)
        {
            DoubleClickExtensionalChar?.Invoke(this, textChar);
        }

        #endregion

        #endregion
    }
}
