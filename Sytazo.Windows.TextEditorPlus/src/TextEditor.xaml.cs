/*
 * Hosts a rich text editor as a WPF FrameworkElement. It builds a DocumentManager for the chars
 * and their properties, a RenderManager that lays the document out, a TextView that draws the text
 * layers and a TextArea that takes input, then wires them together. Dependency properties on the
 * control pass their values into the DocumentManager or PropertyManager and usually ask the
 * RenderManager to redraw. Document, caret, selection and TextArea events come back out as
 * bubbling routed events raised on the control. After each render the document size is stored,
 * SizeToContent may resize the control, and RenderCompleted is raised. Layer setup waits for the
 * first document change or FullInitialize, and editing mode is entered or left on first load and
 * whenever IsEditable changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.Contracts;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Windows.Controls;
using Sytazo.Windows.TextEditorPlus.Automation.Peer;
using Sytazo.Windows.TextEditorPlus.Core;
using Sytazo.Windows.TextEditorPlus.Document;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document.PropertyFeedbackReader;
using Sytazo.Linq;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Layout;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Windows.TextEditorPlus.Utils.Caret;
using Sytazo.Windows.Threading;

// ReSharper disable once CheckNamespace

namespace Sytazo.Windows.TextEditorPlus
{
    /// <summary>
    /// The control has two visual children: the TextView at index 0 and the TextArea above it.
    /// Every routed event registered below uses the Bubble strategy. Each one is raised with
    /// RaiseEvent from a handler further down in the class, usually by wrapping an event of the
    /// DocumentManager or the TextArea.
    /// </summary>
    public class TextEditor : FrameworkElement
    {
        /// <summary>
        /// Selection changed 路由事件
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<ISelection>), typeof(TextEditor));

        /// <summary>
        /// 在文档修改前触发的路由事件
        /// </summary>
        public static readonly RoutedEvent DocumentChangingEvent = EventManager.RegisterRoutedEvent("DocumentChanging", RoutingStrategy.Bubble, typeof(EventHandler<CharChangeRoutedEventArgs>), typeof(TextEditor));

        /// <summary>
        ///  在文档修改后触发的路由事件
        /// </summary>
        public static readonly RoutedEvent DocumentChangedEvent = EventManager.RegisterRoutedEvent("DocumentChanged", RoutingStrategy.Bubble, typeof(EventHandler<CharChangeRoutedEventArgs>), typeof(TextEditor));

        /// <summary>
        /// 在文档尺寸修改前触发的路由事件
        /// </summary>
        public static readonly RoutedEvent DocumentSizeChangingEvent = EventManager.RegisterRoutedEvent("DocumentSizeChanging", RoutingStrategy.Bubble, typeof(EventHandler), typeof(TextEditor));

        /// <summary>
        /// DocumentSizeChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent DocumentSizeChangedEvent = EventManager.RegisterRoutedEvent("DocumentSizeChanged", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Size>), typeof(TextEditor));

        /// <summary>
        /// DocumentOutlineBoundsChangedEvent 路由事件
        /// </summary>
        public static readonly RoutedEvent DocumentOutlineBoundsChangedEvent = EventManager.RegisterRoutedEvent("DocumentOutlineBoundsChanged", RoutingStrategy.Bubble, typeof(DocumentOutlineBoundsChangedRoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditor 属性改变路由事件
        /// </summary>
        public static readonly RoutedEvent PropertyFeedbackChangedEvent = EventManager.RegisterRoutedEvent("PropertyFeedbackChangedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// DragTextStarting 路由事件
        /// </summary>
        public static readonly RoutedEvent DragTextStartingEvent = EventManager.RegisterRoutedEvent("DragTextStarting", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// DragTextCompleted 路由事件
        /// </summary>
        public static readonly RoutedEvent DragTextCompletedEvent = EventManager.RegisterRoutedEvent("DragTextCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// DropTextCompleted 路由事件
        /// </summary>
        public static readonly RoutedEvent DropTextCompletedEvent = EventManager.RegisterRoutedEvent("DropTextCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// PasteNotSupport 路由事件
        /// </summary>
        [Obsolete("命名不规范，请使用 PasteNotSupportedEvent 代替")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly RoutedEvent PasteNotSupportEvent = EventManager.RegisterRoutedEvent("PasteNotSupport", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// PasteNotSupported 路由事件
        /// </summary>
        public static readonly RoutedEvent PasteNotSupportedEvent = EventManager.RegisterRoutedEvent("PasteNotSupported", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditorPasting 路由事件
        /// </summary>
        public static readonly RoutedEvent TextEditorPastingEvent = EventManager.RegisterRoutedEvent("TextEditorPasting", RoutingStrategy.Bubble, typeof(EventHandler<TextEditorPastingRoutedEventArgs>), typeof(TextEditor));

        /// <summary>
        /// SizeToContentChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent SizeToContentChangedEvent = EventManager.RegisterRoutedEvent("SizeToContentChanged", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<SizeToContent>), typeof(TextEditor));

        /// <summary>
        /// ArrangingTypeChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent ArrangingTypeChangedEvent = EventManager.RegisterRoutedEvent("ArrangingTypeChangedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<ArrangingType>), typeof(TextEditor));

        /// <summary>
        /// TextVerticalAlignmentChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent TextVerticalAlignmentChangedEvent = EventManager.RegisterRoutedEvent("TextVerticalAlignmentChangedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<VerticalAlignment>), typeof(TextEditor));

        /// <summary>
        /// RenderCompleted 路由事件
        /// </summary>
        public static readonly RoutedEvent RenderCompletedEvent = EventManager.RegisterRoutedEvent("RenderCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// CaretOffsetChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent CaretOffsetChangedEvent = EventManager.RegisterRoutedEvent("CaretOffsetChangedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<CaretOffset>), typeof(TextEditor));

        /// <summary>
        /// CaretBoundsChanged 路由事件
        /// </summary>
        public static readonly RoutedEvent CaretBoundsChangedEvent = EventManager.RegisterRoutedEvent("CaretBoundsChangedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Rect>), typeof(TextEditor));

        /// <summary>
        /// MouseDoubleClick 路由事件
        /// </summary>
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseDoubleClickEvent", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));

        /// <summary>
        /// PreviewMouseDoubleClick 路由事件
        /// </summary>
        public static readonly RoutedEvent PreviewMouseDoubleClickEvent = EventManager.RegisterRoutedEvent("PreviewMouseDoubleClickEvent", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditorPreviewMouseLeftButtonUp 路由事件
        /// </summary>
        public static readonly RoutedEvent TextEditorPreviewMouseLeftButtonUpEvent = EventManager.RegisterRoutedEvent("TextEditorPreviewMouseLeftButtonUpEvent", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditorPreviewMouseLeftButtonDown 路由事件
        /// </summary>
        public static readonly RoutedEvent TextEditorPreviewMouseLeftButtonDownEvent = EventManager.RegisterRoutedEvent("TextEditorPreviewMouseLeftButtonDownEvent", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditorPreviewMouseRightButtonUp 路由事件
        /// </summary>
        public static readonly RoutedEvent TextEditorPreviewMouseRightButtonUpEvent = EventManager.RegisterRoutedEvent("TextEditorPreviewMouseRightButtonUp", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));

        /// <summary>
        /// TextEditorPreviewMouseRightButtonDown 路由事件
        /// </summary>
        public static readonly RoutedEvent TextEditorPreviewMouseRightButtonDownEvent = EventManager.RegisterRoutedEvent("TextEditorPreviewMouseRightButtonDown", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TextEditor));
        
        /// <summary>
        /// DoubleClickExtensionalChar 路由事件
        /// </summary>
        public static readonly RoutedEvent DoubleClickExtensionalCharEvent = EventManager.RegisterRoutedEvent("DoubleClickExtensionalChar", RoutingStrategy.Bubble, typeof(ExtensionalCharRoutedEventHandler), typeof(TextEditor));
        
        /// <summary>
        /// AddHyperlink 路由事件
        /// </summary>
        public static readonly RoutedEvent AddHyperlinkEvent = EventManager.RegisterRoutedEvent("AddHyperlink", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// EditHyperlink 路由事件
        /// </summary>
        public static readonly RoutedEvent EditHyperlinkEvent = EventManager.RegisterRoutedEvent("EditHyperlink", RoutingStrategy.Bubble, typeof(HyperlinkRoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// RaiseHyperlink 路由事件
        /// </summary>
        public static readonly RoutedEvent RaiseHyperlinkEvent = EventManager.RegisterRoutedEvent("RaiseHyperlink", RoutingStrategy.Bubble, typeof(HyperlinkRoutedEventHandler), typeof(TextEditor));

        /// <summary>
        /// 选区改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<ISelection> SelectionChanged
        {
            // Each CLR event here only wraps AddHandler or RemoveHandler for its static routed
            // event. Subscribing is the same as calling AddHandler with that field, and the
            // handler runs whenever the routed event reaches this element, including when a
            // descendant raises it.
            add
            {
                this.AddHandler(SelectionChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SelectionChangedEvent, value);
            }
        }

        /// <summary>
        /// 文档修改前
        /// </summary>
        public event EventHandler<CharChangeRoutedEventArgs> DocumentChanging
        {
            add
            {
                this.AddHandler(DocumentChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(DocumentChangingEvent, value);
            }
        }

        /// <summary>
        /// 文档修改后
        /// </summary>
        public event EventHandler<CharChangeRoutedEventArgs> DocumentChanged
        {
            add
            {
                this.AddHandler(DocumentChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(DocumentChangedEvent, value);
            }
        }

        /// <summary>
        /// 文档尺寸修改前
        /// </summary>
        public event EventHandler DocumentSizeChanging
        {
            add
            {
                this.AddHandler(DocumentSizeChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(DocumentSizeChangingEvent, value);
            }
        }

        /// <summary>
        /// 文档尺寸修改后
        /// </summary>
        public event ValueChangedRoutedEventHandler<Size> DocumentSizeChanged
        {
            add
            {
                this.AddHandler(DocumentSizeChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(DocumentSizeChangedEvent, value);
            }
        }

        /// <summary>
        /// 文档外包框改变
        /// </summary>
        public event DocumentOutlineBoundsChangedRoutedEventHandler DocumentOutlineBoundsChanged
        {
            add
            {
                this.AddHandler(DocumentOutlineBoundsChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(DocumentOutlineBoundsChangedEvent, value);
            }
        }

        /// <summary>
        /// 属性反馈改变
        /// </summary>
        public event RoutedEventHandler PropertyFeedbackChanged
        {
            add
            {
                this.AddHandler(PropertyFeedbackChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(PropertyFeedbackChangedEvent, value);
            }
        }

        /// <summary>
        /// 开始拖拽文本
        /// </summary>
        public event RoutedEventHandler DragTextStarting
        {
            add
            {
                this.AddHandler(DragTextStartingEvent, value);
            }
            remove
            {
                this.RemoveHandler(DragTextStartingEvent, value);
            }
        }

        /// <summary>
        /// 拖拽文本完成
        /// </summary>
        public event RoutedEventHandler DragTextCompleted
        {
            add
            {
                this.AddHandler(DragTextCompletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(DragTextCompletedEvent, value);
            }
        }

        /// <summary>
        /// 放下文本完成
        /// </summary>
        public event RoutedEventHandler DropTextCompleted
        {
            add
            {
                this.AddHandler(DropTextCompletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(DropTextCompletedEvent, value);
            }
        }

        /// <summary>
        /// 不支持粘贴
        /// </summary>
        [Obsolete("命名不规范，请使用 PasteNotSupported 代替")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event RoutedEventHandler PasteNotSupport
        {
            add
            {
                // The obsolete event is still raised. The TextArea.PasteNotSupported bridge raises
                // PasteNotSupportEvent first and PasteNotSupportedEvent right after it, so
                // subscribers to either name are told.
                this.AddHandler(PasteNotSupportEvent, value);
            }
            remove
            {
                this.RemoveHandler(PasteNotSupportEvent, value);
            }
        }

        /// <summary>
        /// 不支持粘贴
        /// </summary>
        public event RoutedEventHandler PasteNotSupported
        {
            add
            {
                this.AddHandler(PasteNotSupportedEvent, value);
            }
            remove
            {
                this.RemoveHandler(PasteNotSupportedEvent, value);
            }
        }

        /// <summary>
        /// 粘贴中
        /// </summary>
        public event EventHandler<TextEditorPastingRoutedEventArgs> TextEditorPasting
        {
            add
            {
                this.AddHandler(TextEditorPastingEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextEditorPastingEvent, value);
            }
        }

        /// <summary>
        /// 尺寸自动扩张方式改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<SizeToContent> SizeToContentChanged
        {
            add
            {
                this.AddHandler(SizeToContentChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SizeToContentChangedEvent, value);
            }
        }

        /// <summary>
        /// 文字排列顺序改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<ArrangingType> ArrangingTypeChanged
        {
            add
            {
                this.AddHandler(ArrangingTypeChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ArrangingTypeChangedEvent, value);
            }
        }

        /// <summary>
        /// 文本垂直对齐改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<VerticalAlignment> TextVerticalAlignmentChanged
        {
            add
            {
                this.AddHandler(TextVerticalAlignmentChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextVerticalAlignmentChangedEvent, value);
            }
        }

        /// <summary>
        /// 渲染完成
        /// </summary>
        public event RoutedEventHandler RenderCompleted
        {
            add
            {
                this.AddHandler(RenderCompletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RenderCompletedEvent, value);
            }
        }

        /// <summary>
        /// 光标位置改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<CaretOffset> CaretOffsetChanged
        {
            add
            {
                this.AddHandler(CaretOffsetChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CaretOffsetChangedEvent, value);
            }
        }

        /// <summary>
        /// 光标坐标改变
        /// </summary>
        public event ValueChangedRoutedEventHandler<Rect> CaretBoundsChanged
        {
            add
            {
                this.AddHandler(CaretBoundsChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CaretBoundsChangedEvent, value);
            }
        }

        /// <summary>
        /// 仅在非可编辑情况下触发下 Click 实际上是 MouseLeft Down + Up 组合事件
        /// 一次 MouseDown 仅会响应一次 MouseUp ，数据中心使用了 MouseUp 作为 Click 事件，并吞掉了 MouseUp 事件
        /// 但还是有第三方控件会使用 MouseDown
        ///
        /// 暂时没有更好的方案，提供另外的事件给第三方控件使用，
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// 不推荐使用
        /// </summary>
        public event MouseButtonEventHandler MouseDoubleClick
        {
            add
            {
                // Fed by TextEditor_OnMouseDown. It raises this event only when its own
                // InputGestureInfo reports a ClickCount of exactly 2.
                this.AddHandler(MouseDoubleClickEvent, value);
            }
            remove
            {
                this.RemoveHandler(MouseDoubleClickEvent, value);
            }
        }

        /// <summary>
        /// 仅在非可编辑情况下触发下 Click 实际上是 MouseLeft Down + Up 组合事件
        /// 一次 MouseDown 仅会响应一次 MouseUp ，数据中心使用了 MouseUp 作为 Click 事件，并吞掉了 MouseUp 事件
        /// 但还是有第三方控件会使用 MouseDown
        ///
        /// 暂时没有更好的方案，提供另外的事件给第三方控件使用，
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// 不推荐使用
        /// </summary>
        public event MouseButtonEventHandler PreviewMouseDoubleClick
        {
            add
            {
                // Fed by TextEditor_OnPreviewMouseDown, which keeps a separate InputGestureInfo
                // from the bubbling handler. The two double-click events therefore count clicks
                // independently of each other.
                this.AddHandler(PreviewMouseDoubleClickEvent, value);
            }
            remove
            {
                this.RemoveHandler(PreviewMouseDoubleClickEvent, value);
            }
        }

        /// <summary>
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// </summary>
        public event MouseButtonEventHandler TextEditorPreviewMouseLeftButtonUp
        {
            add
            {
                // Raised from the PreviewMouseLeftButtonUp handler with a newly built
                // MouseButtonEventArgs. Handled set by a subscriber stays on that new object and
                // does not mark the original input event.
                this.AddHandler(TextEditorPreviewMouseLeftButtonUpEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextEditorPreviewMouseLeftButtonUpEvent, value);
            }
        }


        /// <summary>
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// </summary>
        public event MouseButtonEventHandler TextEditorPreviewMouseLeftButtonDown
        {
            add
            {
                this.AddHandler(TextEditorPreviewMouseLeftButtonDownEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextEditorPreviewMouseLeftButtonDownEvent, value);
            }
        }

        /// <summary>
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// </summary>
        public event MouseButtonEventHandler TextEditorPreviewMouseRightButtonUp
        {
            add
            {
                this.AddHandler(TextEditorPreviewMouseRightButtonUpEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextEditorPreviewMouseRightButtonUpEvent, value);
            }
        }

        /// <summary>
        /// 预览事件需要 AddHandler 处理函数需要标记为 handle 为 True ，否则将不会触发正常的 MouseUp
        /// 正常事件不需要标记为 handle 但是会比预览事件慢
        /// </summary>
        public event MouseButtonEventHandler TextEditorPreviewMouseRightButtonDown
        {
            add
            {
                this.AddHandler(TextEditorPreviewMouseRightButtonDownEvent, value);
            }
            remove
            {
                this.RemoveHandler(TextEditorPreviewMouseRightButtonDownEvent, value);
            }
        }

        /// <summary>
        /// 双击扩展字符的回调事件
        /// </summary>
        public event ExtensionalCharRoutedEventHandler DoubleClickExtensionalChar {
            add
            {
                // Raised when the TextArea reports a double click on an extensional char. The char
                // object is passed along in ExtensionalCharRoutedEventArgs.
                this.AddHandler(DoubleClickExtensionalCharEvent, value);
            }
            remove
            {
                this.RemoveHandler(DoubleClickExtensionalCharEvent, value);
            }
        }

        /// <summary>
        /// 添加超链接
        /// </summary>
        public event RoutedEventHandler AddHyperlink
        {
            add
            {
                this.AddHandler(AddHyperlinkEvent, value);
            }
            remove
            {
                this.RemoveHandler(AddHyperlinkEvent, value);
            }
        }

        /// <summary>
        /// 编辑超链接
        /// </summary>
        public event HyperlinkRoutedEventHandler EditHyperlink
        {
            add
            {
                this.AddHandler(EditHyperlinkEvent, value);
            }
            remove
            {
                this.RemoveHandler(EditHyperlinkEvent, value);
            }
        }

        /// <summary>
        /// 触发超链接
        /// </summary>
        public event HyperlinkRoutedEventHandler RaiseHyperlink
        {
            add
            {
                // Reached from two paths. One is the TextArea's own RaiseHyperlink event. The
                // other is the read-only mouse-up and stylus-up handlers, which go through
                // OnRaiseHyperlink into the TextArea first.
                this.AddHandler(RaiseHyperlinkEvent, value);
            }
            remove
            {
                this.RemoveHandler(RaiseHyperlinkEvent, value);
            }
        }

        /// <summary>
        /// TextEditor 是否可编辑
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable",
            typeof(bool),
            typeof(TextEditor),
            new PropertyMetadata(true, OnIsEditableChanged));

        /// <summary>
        /// 尺寸自动扩张
        /// </summary>
        public static readonly DependencyProperty SizeToContentProperty =
            DependencyProperty.Register(
                "SizeToContent",
                typeof(SizeToContent),
                typeof(TextEditor),
                new PropertyMetadata(
                    SizeToContent.Manual, OnSizeToContentChanged));

        /// <summary>
        /// 行距 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty =
            DependencyProperty.Register(
                "LineHeight", typeof(double), typeof(TextEditor),
                new PropertyMetadata(1.0, OnLineHeightChanged));

        /// <summary>
        /// 行距 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty LineSpacingStrategyProperty =
            DependencyProperty.Register(
                nameof(LineSpacingStrategy), typeof(LineSpacingStrategy), typeof(TextEditor),
                new PropertyMetadata(LineSpacingStrategy.FullExpand, OnLineSpacingStrategyChanged));

        /// <summary>
        /// 文本最大长度 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            "MaxLength",
            typeof(int),
            typeof(TextEditor),
            new PropertyMetadata(Int32.MaxValue, OnMaxLengthChanged));

        /// <summary>
        /// 文字的排列顺序 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ArrangingTypeProperty =
            DependencyProperty.Register(
                "ArrangingType", typeof(ArrangingType), typeof(TextEditor),
                new PropertyMetadata(ArrangingType.Horizontal, TextEditor_OnArrangingTypeChanged));

        /// <summary>
        /// 接受的输入类型 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty AcceptingInputTypeProperty =
            DependencyProperty.Register(
                "AcceptingInputType", typeof(AcceptingInputTypes), typeof(TextEditor),
                new PropertyMetadata(AcceptingInputTypes.All, OnAcceptingInputTypeChanged));

        /// <summary>
        ///  接受的输入类型正则表达式 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty AcceptingTypeRegexProperty =
            DependencyProperty.Register(
                "AcceptingTypeRegex", typeof(string), typeof(TextEditor),
                new PropertyMetadata(string.Empty, OnAcceptingTypeRegexChanged));

        /// <summary>
        ///  UndoRedo 是否开启 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsUndoRedoEnabledProperty =
            DependencyProperty.Register(
                "IsUndoRedoEnabled", typeof(bool), typeof(TextEditor),
                new PropertyMetadata(true, OnIsUndoRedoEnabledChanged));

        /// <summary>
        ///  是否自动设置光标颜色 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsAutoCaretBrushProperty =
            DependencyProperty.Register(
                "IsAutoCaretBrush", typeof(bool), typeof(TextEditor),
                new PropertyMetadata(true, OnAutoCaretBrushChanged));

        /// <summary>
        /// 是否支持扩展字符串编辑
        /// </summary>
        public static readonly DependencyProperty IsExtCharEditSupportedProperty =
            DependencyProperty.Register(
                "IsExtCharEditSupported", typeof(bool), typeof(TextEditor),
                new PropertyMetadata(false, OnIsExtCharEditSupportedChanged));

        /// <summary>
        /// 获取或设置字符集文本 Text DependencyProperty
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(TextEditor),
            new PropertyMetadata(string.Empty,
                OnTextPropertyChanged));

        /// <summary>
        /// 获取或设置文本的水平对齐方式 TextEditor TextHorizontalAlignment DependencyProperty
        /// </summary>
        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register(
                "TextHorizontalAlignment",
                typeof(TextAlignment),
                typeof(TextEditor),
                new PropertyMetadata(
                    TextAlignment.Left, OnTextHorizontalAlignmentPropertyChanged));

        /// <summary>
        /// 获取或设置文本的垂直对齐 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register(
                "TextVerticalAlignment",
                typeof(VerticalAlignment),
                typeof(TextEditor),
                new PropertyMetadata(
                    VerticalAlignment.Top,
                    OnTextVerticalAlignmentChanged));

        /// <summary>
        /// 获取或设置文本的不透明度 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register("Opacity", typeof(double),
                typeof(TextEditor),
                new PropertyMetadata(UIElement.OpacityProperty.DefaultMetadata.DefaultValue,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的相对伸缩尺寸 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty FontStretchProperty =
            DependencyProperty.Register("FontStretch", typeof(FontStretch),
                typeof(TextEditor), new FrameworkPropertyMetadata(
                    System.Windows.Documents.TextElement.FontStretchProperty.DefaultMetadata.DefaultValue,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的字体名称 DependencyProperty
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 FontNameProperty 替代。", true)]
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(FontFamily),
                typeof(TextEditor), new PropertyMetadata(
                    System.Windows.Documents.TextElement.FontFamilyProperty.DefaultMetadata.DefaultValue,
                    OnRenderPropertyChanged));

        /// <summary>
        ///  获取或设置文本的字体名称 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty FontNameProperty =
            DependencyProperty.Register("FontName", typeof(FontName),
                typeof(TextEditor), new PropertyMetadata(new FontName(
                        (FontFamily)System.Windows.Documents.TextElement.FontFamilyProperty.DefaultMetadata.DefaultValue),
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的字体大小 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double),
                typeof(TextEditor),
                new PropertyMetadata(40.0,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的字体风格 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle),
                typeof(TextEditor), new PropertyMetadata(
                    System.Windows.Documents.TextElement.FontStyleProperty.DefaultMetadata.DefaultValue,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的字体粗细 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight),
                typeof(TextEditor), new PropertyMetadata(
                    System.Windows.Documents.TextElement.FontWeightProperty.DefaultMetadata.DefaultValue,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的前景画刷 DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush),
                typeof(TextEditor),
                new PropertyMetadata(InnerTextContext.DefaultForeground,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 获取或设置文本的垂直对齐方式 DependencyProperty TextEditor
        /// </summary>
        public static readonly DependencyProperty BaselineAlignmentProperty =
            DependencyProperty.Register("BaselineAlignment",
                typeof(BaselineAlignment), typeof(TextEditor),
                new PropertyMetadata(BaselineAlignment.Baseline,
                    OnRenderPropertyChanged));

        /// <summary>
        /// 文本是否自动换行
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping", typeof(TextWrapping), typeof(TextEditor),
                new PropertyMetadata(TextWrapping.Wrap, OnTextWrappingChanged));

        /// <summary>
        /// Static, so it is shared by every TextEditor instance. GetPropertyFeedbackReader creates
        /// one reader object per reader type on first use and reuses it after that.
        /// </summary>
        private static readonly Dictionary<Type, IPropertyFeedbackReader> PropertyFeedbackReaderCache = new Dictionary<Type, IPropertyFeedbackReader>();
        private readonly TextView _textLayer;
        private readonly StorageManager _storageManager;
        /// <summary>
        /// RaisePropertyFeedbackChanged only calls Require on this object. It was built with
        /// OnPropertyFeedbackChangedInner and Background priority, and that callback raises the
        /// routed event.
        /// </summary>
        private readonly DispatcherRequiring _dispatcherUsingFeedbackChange;
        private readonly TextArea _textArea;
        private readonly DocumentManager _documentManager;
        private readonly RenderManager _documentRenderer;
        private readonly RenderInfo _renderInfo;
        /// <summary>
        /// Conditional tracer created in the constructor. When it tests true, OnRender fills the
        /// editor area known to the DocumentManager so that its extent becomes visible.
        /// </summary>
        private readonly TextTracerConditional _traceTextSize;
        /// <summary>
        /// True only while ModifyEditorSize writes Width and Height after a render.
        /// OnPropertyChanged still copies those values into the DocumentManager but skips its
        /// Redraw, so a render cannot start another render through its own resize.
        /// </summary>
        private bool _duringModifyEditorSize = false;
        /// <summary>
        /// Click trackers for the two mouse-down streams, one for PreviewMouseDown and one for
        /// MouseDown. They are created in AttachControlEvents before the handlers that record into
        /// them are attached.
        /// </summary>
        private InputGestureInfo _previewMouseDownInfo;
        private InputGestureInfo _mouseDownInfo;
        private Size _documentSize; // 为了通知 DocumentSize 的变化
        /// <summary>
        /// Holds the outline bounds last reported. The DocumentSize setter compares the freshly
        /// computed DocumentOutlineBounds against it, raises the change event when they differ, and
        /// then stores the new bounds here.
        /// </summary>
        private Rect _documentOutlineBounds; // 为了通知 DocumentOutlineBounds 的变化
        private readonly HyperlinkOperator _hyperlinkOperator;
        private readonly LegacyApi _legacyApi;
        /// <summary>
        /// Holds deferred setup steps registered in the constructor. They run when NowItIsNotEmpty
        /// or NowItIsEditable is called, from the first DocumentChanging or from FullInitialize.
        /// </summary>
        private readonly LazyInitialzer _lazyInitialzer = new LazyInitialzer();
        /// <summary>
        /// Seed paragraph property handed to the PropertyManager. Its default run takes
        /// InnerTextContext's default font size and foreground. The FontSize dependency property
        /// defaults to 40.0, but WPF calls no change callback for a default, so that value reaches
        /// the document only once FontSize is actually set.
        /// </summary>
        private readonly ParagraphProperty defaultParagraphProperty = new ParagraphProperty()
        {
            DefaultRunProperty =
            {
                FontSize = InnerTextContext.DefaultFontSize,
                Foreground = InnerTextContext.DefaultForeground,
            },
        };

        #region Public Properties

        /// <summary>
        /// TextArea
        /// </summary>
        public TextArea TextArea => _textArea;

        /// <summary>
        /// Gets DocumentManager
        /// </summary>
        public DocumentManager DocumentManager => _documentManager;

        /// <summary>
        /// Gets Text Render Document
        /// </summary>
        internal RenderManager RenderManager => _documentRenderer;

        /// <inheritdoc />
        public RenderInfo RenderInfo => _renderInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates new TextEditor instance
        /// </summary>
        public TextEditor()
            : this(true)
        { }

        /// <summary>
        /// Creates new TextEditor instance
        /// </summary>
        /// <param name="isEditable">是否可编辑</param>
        public TextEditor(bool isEditable)
        {
            // Turns off WPF's default dashed focus rectangle for this element.
            FocusVisualStyle = null;
            // Property feedback is not raised synchronously. Requests go through this
            // DispatcherRequiring, which calls OnPropertyFeedbackChangedInner at Background
            // priority.
            _dispatcherUsingFeedbackChange = new DispatcherRequiring(OnPropertyFeedbackChangedInner, DispatcherPriority.Background);

            // The PropertyManager receives the same CharsManager instance that the DocumentManager
            // receives. Run and paragraph properties are therefore looked up against the same
            // chars and paragraph tree.
            var charsManager = new CharsManager();
            var propertyManager = new PropertyManager(defaultParagraphProperty, charsManager);
            _documentManager = new DocumentManager(charsManager, propertyManager);

            // The StorageManager is given this editor. GetRichText and SetRichText delegate all
            // serialisation to it.
            _storageManager = new StorageManager(this);

            _documentRenderer = new RenderManager(DocumentManager);

            // Subscribed before the first Redraw below. Even the initial render therefore updates
            // DocumentSize, applies SizeToContent and raises RenderCompleted.
            RenderManager.RenderCompleted += RenderManager_OnRenderCompleted;

            // Both visual children are built on the same RenderManager. The TextArea's
            // RenderManager is also what the hyperlink and mouse-move code uses to map pointer
            // positions to offsets.
            _textLayer = new TextView(RenderManager);
            _textArea = new TextArea(DocumentManager, RenderManager);

            // The TextView is registered with the lazy initializer. The UntilNotEmpty step then
            // picks the text layer for the current ArrangingType and inserts the selection layer
            // and the caret layer. This happens only on the first document change or when
            // FullInitialize runs.
            _lazyInitialzer.Add(_textLayer);
            _lazyInitialzer.UntilNotEmpty(() =>
            {
                _textLayer.SwitchTextLayer(DocumentManager.ArrangingType);
                _textLayer.InsertLayer(new SelectionLayer(DocumentManager, RenderManager));
                _textLayer.InsertLayer(TextArea.CaretLayer);
            });
            // A forced redraw is held back until editing starts. EnterEdit triggers it through
            // FullInitialize.
            _lazyInitialzer.UntilEditable(RenderManager.ForceRedraw);

            // This order matches GetVisualChild, which maps index 0 to the TextView and index 1 to
            // the TextArea.
            AddVisualChild(_textLayer);
            AddVisualChild(_textArea);

            InitHyperlinkEvents();
            InitGlobalEvents();

            // Initial render of the empty document. Because RenderCompleted is already hooked,
            // DocumentSize is set from this render.
            RenderManager.Redraw();

            // The Loaded handler chooses between EnterEdit and QuitEdit the first time the control
            // is loaded.
            Loaded += TextEditor_OnLoaded;

            // IsEditableProperty defaults to true, so passing true raises no change callback, and
            // editing is entered only later in TextEditor_OnLoaded. Passing false runs
            // ChangeIsEditableInner right away, which calls QuitEdit.
            IsEditable = isEditable;
            // The event bridges are attached after IsEditable is assigned. A selection cleared by
            // QuitEdit during construction is therefore not forwarded as a routed event.
            AttachDocumentManagerEvents();
            AttachControlEvents();
            AttachTextAreaEvents();
            AttachPropertyFeedbackChangedEvent();

            // Whenever an editable editor changes size, the caret is shown again through
            // CaretOperator, which is TextArea.Caret.
            SizeChanged += (sender, args) =>
            {
                if (IsEditable)
                {
                    CaretOperator.Show();
                }
            };

            // Built after the TextArea exists, because both operators take it or this editor as
            // input.
            _hyperlinkOperator = new HyperlinkOperator(TextArea);
            _legacyApi = new LegacyApi(this);
            _traceTextSize = TextTracer.CreateConditional("文本渲染大小");

            _lazyInitialzer.Add(TextArea);

            // The first DocumentChanging from the DocumentManager runs the UntilNotEmpty steps.
            // Documents that are never edited keep their layers uninitialised until
            // FullInitialize.
            DocumentManager.DocumentChanging += LazyInitialzerDocumentManager_DocumentChanging;

            // Created last, once every manager it may reach through this editor has been built.
            _renderInfo = new RenderInfo(this);
        }

        #endregion Constructors

        #region LazyInitialzer

        // 必须要在第一个 DocumentChange 执行时执行一些操作，这个方法就是用来完成这件事的

        private void LazyInitialzerDocumentManager_DocumentChanging(object sender, CharChangeEventArgs e)
        {
            // The handler removes itself before anything else, so later edits never call
            // NowItIsNotEmpty again through this path.
            DocumentManager.DocumentChanging -= LazyInitialzerDocumentManager_DocumentChanging;
            this._lazyInitialzer.NowItIsNotEmpty();
        }

        #endregion

        #region Attach Event Method

        private void InitGlobalEvents()
        {
            // These handlers run in both modes. The mouse-move handler always updates decorations,
            // while the hyperlink parts of all three apply only when IsEditable is false.
            this.MouseMove += CoverRectangleOnMouseMove;
            this.StylusUp += CoverRectangleOnStylusUp;
            this.MouseLeftButtonUp += CoverRectangleOnMouseLeftButtonUp;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void AttachPropertyFeedbackChangedEvent()
        {
            // Run property, paragraph property, selection and TextArea focus changes all feed the
            // same request. Any one of them leads to a PropertyFeedbackChanged routed event,
            // raised later at Background priority.
            this.DocumentManager.PropertyManager.CurrentRunPropertyChanged += (sender, args) =>
            {
                RaisePropertyFeedbackChanged();
            };

            this.DocumentManager.PropertyManager.CurrentParagraphPropertyChanged += (sender, args) =>
            {
                RaisePropertyFeedbackChanged();
            };

            this.DocumentManager.SelectionChanged += (sender, args) =>
            {
                RaisePropertyFeedbackChanged();
            };

            this.TextArea.GotFocus += (sender, args) =>
            {
                RaisePropertyFeedbackChanged();
            };
        }

        private void TextEditor_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself, so a control removed from the tree and loaded again does not
            // run EnterEdit or QuitEdit a second time through this handler.
            this.Loaded -= TextEditor_OnLoaded;

            // Because IsEditable's default of true raised no change callback in the constructor,
            // this is where a default-constructed editor first enters editing and completes its
            // lazy setup.
            if (IsEditable)
            {
                EnterEdit();
            }
            else
            {
                QuitEdit();
            }
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only size-related properties set rerender. Every other property passes through to
            // the base implementation with no extra work.
            var rerender = false;

            // Width and Height go through CoerceCorrect.CoerceValue with the matching min and max
            // values before reaching the DocumentManager. The min and max properties themselves
            // are copied over unchanged.
            if (e.Property == WidthProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.EditorWidth = Utils.CoerceCorrect.CoerceValue(value, MinWidth, MaxWidth);
                rerender = true;
            }
            else if (e.Property == HeightProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.EditorHeight = Utils.CoerceCorrect.CoerceValue(value, MinHeight, MaxHeight);
                rerender = true;
            }
            else if (e.Property == MaxHeightProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.MaxHeight = value;
                rerender = true;
            }
            else if (e.Property == MinHeightProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.MinHeight = value;
                rerender = true;
            }
            else if (e.Property == MaxWidthProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.MaxWidth = value;
                rerender = true;
            }
            else if (e.Property == MinWidthProperty)
            {
                var value = (double)e.NewValue;
                DocumentManager.MinWidth = value;
                rerender = true;
            }

            // _duringModifyEditorSize is true while ModifyEditorSize writes Width and Height after
            // a render. Skipping Redraw then keeps the resize from starting another render cycle,
            // while the DocumentManager values above are still updated.
            if (rerender && !_duringModifyEditorSize)
            {
                RenderManager.Redraw();
            }
        }

        /// <summary>
        /// Runs after every RenderManager render. For vertical text the render measures along the
        /// other axis, so its width and height are swapped. For example, a render of 300 by 80
        /// gives a DocumentSize of 80 by 300.
        /// </summary>
        private void RenderManager_OnRenderCompleted(object sender, List<ParagraphLayoutData> paragraphLayoutDatas)
        {
            DocumentSize = ArrangingType == ArrangingType.Horizontal ?
                new Size(RenderManager.DocumentWidth, RenderManager.DocumentHeight) :
                new Size(RenderManager.DocumentHeight, RenderManager.DocumentWidth);

            // ModifyEditorSize must run after DocumentSize is stored because it reads
            // DocumentSize. RenderCompleted is raised last, so its handlers see the resized
            // control.
            ModifyEditorSize();
            RaiseEvent(new RoutedEventArgs(RenderCompletedEvent, this));
        }

        /// <summary>
        /// Copies the document size into Width, Height or both, as SizeToContent asks, and mirrors
        /// them into EditorWidth and EditorHeight. For vertical text the axis named by
        /// SizeToContent is swapped: Width sets Height, and Height sets Width. Manual leaves the
        /// size alone, and an unknown enum value throws ArgumentOutOfRangeException.
        /// </summary>
        private void ModifyEditorSize()
        {
            _duringModifyEditorSize = true;
            if (DocumentManager.ArrangingType == ArrangingType.Horizontal)
            {
                switch (DocumentManager.SizeToContent)
                {
                    case SizeToContent.Manual:
                        break;
                    case SizeToContent.Width:
                        Width = DocumentSize.Width;
                        DocumentManager.EditorWidth = Width;
                        break;
                    case SizeToContent.Height:
                        Height = DocumentSize.Height;
                        DocumentManager.EditorHeight = Height;
                        break;
                    case SizeToContent.WidthAndHeight:
                        Width = DocumentSize.Width;
                        Height = DocumentSize.Height;
                        DocumentManager.EditorWidth = Width;
                        DocumentManager.EditorHeight = Height;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                switch (DocumentManager.SizeToContent)
                {
                    case SizeToContent.Manual:
                        break;
                    case SizeToContent.Width:
                        Height = DocumentSize.Height;
                        DocumentManager.EditorHeight = Height;
                        break;
                    case SizeToContent.Height:
                        Width = DocumentSize.Width;
                        DocumentManager.EditorWidth = Width;
                        break;
                    case SizeToContent.WidthAndHeight:
                        Height = DocumentSize.Height;
                        Width = DocumentSize.Width;
                        DocumentManager.EditorHeight = Height;
                        DocumentManager.EditorWidth = Width;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            _duringModifyEditorSize = false;
        }

        private void RaisePropertyFeedbackChanged()
        {
            // Only asks for the event. The raise itself happens in OnPropertyFeedbackChangedInner
            // when the dispatcher runs it at Background priority.
            this._dispatcherUsingFeedbackChange.Require();
        }

        private void OnPropertyFeedbackChangedInner()
        {
            var args = new RoutedEventArgs(PropertyFeedbackChangedEvent, this);
            RaiseEvent(args);
        }

        private void InitHyperlinkEvents()
        {
            // TextArea hyperlink notifications become the control's AddHyperlink, EditHyperlink
            // and RaiseHyperlink routed events. The bridges are TextArea_OnAddHyperlink,
            // TextArea_OnEditHyperlink and TextArea_OnRaiseHyperlink.
            TextArea.EditHyperlink += TextArea_OnEditHyperlink;
            TextArea.AddHyperlink += TextArea_OnAddHyperlink;
            TextArea.RaiseHyperlink += TextArea_OnRaiseHyperlink;
        }

        /// <summary>
        /// In read-only mode, a left mouse release raises the hyperlink under the pointer when
        /// CurrentFeature has HyperlinkMouseHotReadOnlyFeature. An editable editor returns at once.
        /// </summary>
        private void CoverRectangleOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsEditable)
            {
                return;
            }

            if (DocumentManager.CurrentFeature.HasFeature(Features.HyperlinkMouseHotReadOnlyFeature) && !IsEditable)
            {
                OnRaiseHyperlink(e);
            }
        }

        /// <summary>
        /// Stylus version of the mouse-up handler, with the same read-only and feature checks. It
        /// resolves the hyperlink from the stylus position.
        /// </summary>
        private void CoverRectangleOnStylusUp(object sender, StylusEventArgs e)
        {
            if (this.IsEditable)
            {
                return;
            }

            if (DocumentManager.CurrentFeature.HasFeature(Features.HyperlinkMouseHotReadOnlyFeature) && !IsEditable)
            {
                OnRaiseHyperlink(e);
            }
        }

        /// <summary>
        /// Runs in both modes. It maps the pointer to a document offset from run bounds and reads
        /// that run's property. Every runtime decoration attached to the run then handles the move,
        /// unless the offset equals DocumentOffset.DefaultDocumentOffset.Offset or the property has
        /// no decoration collection.
        /// </summary>
        private void CoverRectangleOnMouseMove(object sender, MouseEventArgs e)
        {
            var position = e.CorrectPosition(TextArea);
            var documentOffset = TextArea.RenderManager.GetDocumentOffsetByPositionFromRunBounds(position);
            var property = DocumentManager.PropertyManager.GetRunProperty(documentOffset);
            var textEditorDecorationCollection = TextEditorRuntimeDecoration.GetTextEditorDecorationCollection(property);
            if (documentOffset != DocumentOffset.DefaultDocumentOffset.Offset && textEditorDecorationCollection != null)
            {
                foreach (var textEditorDecoration in textEditorDecorationCollection)
                {
                    textEditorDecoration.HandleMouseMove(position);
                }
            }

            // The hand cursor applies only in read-only mode with
            // HyperlinkMouseHotReadOnlyFeature. It is set when the run under the pointer has a
            // Hyperlink and cleared otherwise.
            if (this.IsEditable)
            {
                return;
            }

            if (DocumentManager.CurrentFeature.HasFeature(Features.HyperlinkMouseHotReadOnlyFeature))
            {
                if (property.Hyperlink != null)
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    // ClearValue removes the local Cursor instead of assigning an arrow, so a
                    // Cursor value from a style or another non-local source takes effect again.
                    ClearValue(CursorProperty);
                }
            }
        }

        /// <summary>
        /// The pointer position is mapped to a caret offset, and HyperlinkHelper turns that into
        /// the document offsets of the hyperlink there. The TextArea is then asked to raise it. If
        /// the TextArea fires its RaiseHyperlink event, TextArea_OnRaiseHyperlink forwards it as
        /// this control's RaiseHyperlinkEvent.
        /// </summary>
        private void OnRaiseHyperlink(RoutedEventArgs e)
        {
            var position = e.CorrectPosition(TextArea);
            var caretOffset = TextArea.RenderManager.GetCaretOffsetByPosition(position);
            var offsets = HyperlinkHelper.GetHyperlinkIndexesByCaretOffset(TextArea.DocumentManager, caretOffset);

            TextArea.OnRaiseHyperlinkByDocumentOffsets(offsets);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// 完全初始化
        /// </summary>
        public void FullInitialize()
        {
            // Runs both deferred stages at once: the layer setup that waits for a non-empty
            // document, and the forced redraw that waits for editing.
            this._lazyInitialzer.NowItIsNotEmpty();
            this._lazyInitialzer.NowItIsEditable();
        }

        /// <summary>
        /// Lazy setup is finished before the TextArea becomes hit-testable and focusable. Focus
        /// comes after Focusable is set, because WPF does not move focus to an element that is not
        /// focusable.
        /// </summary>
        private void EnterEdit()
        {
            FullInitialize();
            TextArea.IsHitTestVisible = true;
            UpdateMarkerByCaret();
            TextArea.Focusable = true;
            TextArea.Focus();
            TextArea.Caret.Show();
            TextTracer.LogCallMemberName();
        }

        /// <summary>
        /// Counterpart of EnterEdit. Input is blocked and the caret hidden before the marker state
        /// is refreshed. The selection is then cleared and the TextArea made unfocusable, so no
        /// selection remains in read-only mode.
        /// </summary>
        private void QuitEdit()
        {
            TextArea.IsHitTestVisible = false;
            TextArea.Caret.Hide();
            UpdateMarkerByCaret();
            DocumentManager.ClearSelection();
            TextArea.Focusable = false;
            TextTracer.LogCallMemberName();
        }

        private void UpdateMarkerByCaret()
        {
            // Only a caret at the start of an empty paragraph whose paragraph property has a
            // non-empty marker makes the RenderManager update marker state. Paragraph numbers are
            // 1-based and property indexes 0-based, so paragraph 1 reads property 0.
            if (CaretInfo.CurrentCaretOffset.IsAtParagraphStart)
            {
                var paragraphNode = Document.ParagraphTreeExtension.GetParagraphNodeByCaretOffset(DocumentManager.CharsManager.ParagraphTree, CaretInfo.CurrentCaretOffset);
                var paragraphIndex = paragraphNode.ParagraphNumber;
                var paragraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(paragraphIndex - 1);
                if (paragraphProperty.MarkerProperty != null &&
                    !paragraphProperty.MarkerProperty.IsEmpty() && paragraphNode.Length == 0)
                {
                    RenderManager.UpdateMarkerState();
                }
            }
        }

        #endregion

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent brush still takes part in WPF hit testing. The whole RenderSize
            // therefore receives mouse events even where no text is drawn.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(new Point(), RenderSize));
            // Debug aid: when the tracer is on, the DocumentManager's editor area is filled with
            // FloralWhite. It is drawn under the visual children, because an element's own
            // rendering sits beneath its children.
            if (_traceTextSize)
            {
                drawingContext.DrawRectangle(Brushes.FloralWhite, null, new Rect(new Point(), new Size(DocumentManager.EditorWidth, DocumentManager.EditorHeight)));
            }
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size availableSize)
        {
            // In Manual mode, both editor dimensions come from the explicit Width and Height, or
            // from availableSize where those are NaN. With SizeToContent, only the axis that is
            // not sized to content is set here, and the other waits for ModifyEditorSize after
            // rendering. WidthAndHeight sets neither axis here.
            if (DocumentManager.SizeToContent == SizeToContent.Manual)
            {
                var editorWidth = double.IsNaN(Width) ? availableSize.Width : Width;
                editorWidth = Utils.CoerceCorrect.CoerceValue(editorWidth, MinWidth, MaxWidth);
                var editorHeight = double.IsNaN(Height) ? availableSize.Height : Height;
                editorHeight = Utils.CoerceCorrect.CoerceValue(editorHeight, MinHeight, MaxHeight);
                DocumentManager.EditorWidth = editorWidth;
                DocumentManager.EditorHeight = editorHeight;
            }
            else if (DocumentManager.ArrangingType == ArrangingType.Horizontal)
            {
                // Horizontal text: SizeToContent.Height fixes the editor width and
                // SizeToContent.Width fixes the editor height. Each axis is coerced between its
                // min and max.
                if (DocumentManager.SizeToContent == SizeToContent.Height)
                {
                    var editorWidth = double.IsNaN(Width) ? availableSize.Width : Width;
                    DocumentManager.EditorWidth = Utils.CoerceCorrect.CoerceValue(editorWidth, MinWidth, MaxWidth);
                }
                if (DocumentManager.SizeToContent == SizeToContent.Width)
                {
                    var editorHeight = double.IsNaN(Height) ? availableSize.Height : Height;
                    DocumentManager.EditorHeight = Utils.CoerceCorrect.CoerceValue(editorHeight, MinHeight, MaxHeight);
                }
            }
            else
            {
                // Vertical text reverses the horizontal mapping. SizeToContent.Height fixes the
                // editor height and SizeToContent.Width fixes the editor width, which matches the
                // swapped axes in ModifyEditorSize.
                if (DocumentManager.SizeToContent == SizeToContent.Height)
                {
                    var editorHeight = double.IsNaN(Height) ? availableSize.Height : Height;
                    DocumentManager.EditorHeight = Utils.CoerceCorrect.CoerceValue(editorHeight, MinHeight, MaxHeight);
                }
                if (DocumentManager.SizeToContent == SizeToContent.Width)
                {
                    var editorWidth = double.IsNaN(Width) ? availableSize.Width : Width;
                    DocumentManager.EditorWidth = Utils.CoerceCorrect.CoerceValue(editorWidth, MinWidth, MaxWidth);
                }
            }

            double width = DocumentManager.EditorWidth;
            double height = DocumentManager.EditorHeight;

            // WPF rejects an infinite or NaN desired size from MeasureOverride. If an editor
            // dimension ends up infinite or NaN, for example from an unconstrained availableSize
            // with Auto size, 0 is reported for that axis.
            if (double.IsInfinity(width) || double.IsNaN(width))
            {
                width = 0.0;
            }

            if (double.IsInfinity(height) || double.IsNaN(height))
            {
                height = 0.0;
            }

            return new Size(width, height);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Both children get the full arrange rectangle at the origin, so the text layer and
            // the input area overlap exactly.
            _textArea.Arrange(new Rect(new Point(), arrangeBounds));
            _textLayer.Arrange(new Rect(new Point(), arrangeBounds));
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <inheritdoc />
        protected override int VisualChildrenCount => 2;

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index)
        {
            // Children are drawn in index order, so the TextArea at index 1 lies above the
            // TextView. Any index other than 0 returns the TextArea.
            return index == 0 ? _textLayer : (Visual)_textArea;
        }

        /// <inheritdoc />
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off layout clipping, so content drawn outside the layout slot
            // stays visible.
            return null;
        }

        /// <inheritdoc />
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // In read-only mode the editor reports itself as hit for any point that reaches this
            // test. With the TextArea made non-hit-testable by QuitEdit, mouse input then targets
            // the editor, where the read-only hyperlink handlers listen.
            if (!IsEditable)
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }

            return base.HitTestCore(hitTestParameters);
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // UI Automation sees the editor through TextEditorAutomationPeer.
            return new TextEditorAutomationPeer(this);
        }

        #region Attach Event

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void AttachControlEvents()
        {
            _previewMouseDownInfo = new InputGestureInfo();
            _mouseDownInfo = new InputGestureInfo();
            // Both the tunnelling and the bubbling mouse-down are tracked, so
            // PreviewMouseDoubleClick and MouseDoubleClick are raised from their own click counts.
            this.PreviewMouseDown += TextEditor_OnPreviewMouseDown;
            this.MouseDown += TextEditor_OnMouseDown;

            // Preview button events are re-raised as the TextEditorPreview routed events by the
            // four handlers below. Each one builds fresh args from the incoming event.
            this.PreviewMouseLeftButtonUp += TextEditor_OnPreviewMouseLeftButtonUp;
            this.PreviewMouseLeftButtonDown += TextEditor_OnPreviewMouseLeftButtonDown;

            this.PreviewMouseRightButtonUp += TextEditor_OnPreviewMouseRightButtonUp;
            this.PreviewMouseRightButtonDown += TextEditor_OnPreviewMouseRightButtonDown;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void AttachDocumentManagerEvents()
        {
            DocumentManager.ArrangingTypeChanged += DocumentManager_OnArrangingTypeChanged;
            DocumentManager.TextVerticalAlignmentChanged += DocumentManager_OnTextVerticalAlignmentChanged;
            DocumentManager.DocumentChanged += DocumentManager_OnDocumentChanged;
            DocumentManager.SizeToContentChanged += DocumentManager_OnSizeToContentChanged;
            // These bridges re-raise DocumentManager events as routed events with the same old and
            // new values. They are anonymous lambdas, so they cannot be unsubscribed and stay
            // attached for the editor's lifetime.
            DocumentManager.SelectionChanged += (sender, args) =>
            {
                RaiseEvent(new ValueChangedRoutedEventArgs<ISelection>(SelectionChangedEvent, args.OldValue, args.NewValue));
            };
            DocumentManager.DocumentChanging += (sender, args) =>
            {
                RaiseEvent(new CharChangeRoutedEventArgs(DocumentChangingEvent, args));
            };

            // Caret offset changes and caret bounds changes each get their own routed event
            // carrying the old and new values.
            DocumentManager.CaretInfo.OffsetChanged += (sender, args) =>
            {
                RaiseEvent(new ValueChangedRoutedEventArgs<CaretOffset>(CaretOffsetChangedEvent, args.OldValue, args.NewValue));
            };
            DocumentManager.CaretInfo.BoundsChanged += (sender, args) =>
            {
                RaiseEvent(new ValueChangedRoutedEventArgs<Rect>(CaretBoundsChangedEvent, args.OldValue, args.NewValue));
            };

            // DocumentSizeChanging carries no data. The matching DocumentSizeChanged is raised
            // from the DocumentSize setter after a render, not from the DocumentManager.
            DocumentManager.DocumentSizeChanging += (sender, args) =>
            {
                RaiseEvent(new RoutedEventArgs(DocumentSizeChangingEvent));
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void AttachTextAreaEvents()
        {
            TextArea.DragTextStarting += (sender, args) =>
            {
                RaiseEvent(new RoutedEventArgs(DragTextStartingEvent));
            };

            TextArea.DragTextCompleted += (sender, args) =>
            {
                RaiseEvent(new RoutedEventArgs(DragTextCompletedEvent));
            };

            TextArea.DropTextCompleted += (sender, args) =>
            {
                RaiseEvent(new RoutedEventArgs(DropTextCompletedEvent));
            };

            TextArea.PasteNotSupported += (sender, args) =>
            {
                // Both the obsolete PasteNotSupport event and its replacement are raised, the old
                // name first. Subscribers to either name are therefore notified of the same
                // failure.
                RaiseEvent(new RoutedEventArgs(PasteNotSupportEvent));
                RaiseEvent(new RoutedEventArgs(PasteNotSupportedEvent));
            };

            // The TextArea's pasting args are wrapped in TextEditorPastingRoutedEventArgs, so
            // handlers of the routed event see what the TextArea passed.
            TextArea.Pasting += (sender, args) =>
            {
                RaiseEvent(new TextEditorPastingRoutedEventArgs(TextEditorPastingEvent, args));
            };

            TextArea.DoubleClickExtensionalChar += (sender, textChar) =>
            {
                RaiseEvent(new ExtensionalCharRoutedEventArgs(DoubleClickExtensionalCharEvent, textChar));
            };
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Raises a new MouseButtonEventArgs built from the device, timestamp and button of the
        /// incoming preview event. The original event keeps routing unchanged, and Handled set on
        /// the new args does not carry back to it.
        /// </summary>
        private void TextEditor_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview 事件冒泡取消，改为传递自定义的 RoutedEvent
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = TextEditorPreviewMouseLeftButtonDownEvent
            });
        }

        private void TextEditor_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Preview 事件冒泡取消，改为传递自定义的 RoutedEvent
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = TextEditorPreviewMouseLeftButtonUpEvent
            });
        }

        private void TextEditor_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview 事件冒泡取消，改为传递自定义的 RoutedEvent
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = TextEditorPreviewMouseRightButtonDownEvent
            });
        }

        private void TextEditor_OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Preview 事件冒泡取消，改为传递自定义的 RoutedEvent
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = TextEditorPreviewMouseRightButtonUpEvent
            });
        }

        private void TextEditor_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // RecordDown updates the click tracker for this stream. Only a ClickCount of exactly 2
            // raises MouseDoubleClick, and any other count raises nothing.
            _mouseDownInfo.RecordDown(this, e);
            if (_mouseDownInfo.ClickCount == 2)
            {
                RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
                {
                    RoutedEvent = MouseDoubleClickEvent
                });
            }
        }

        private void TextEditor_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same as the bubbling handler, but fed by PreviewMouseDown. It raises
            // PreviewMouseDoubleClick only when its own tracker reports exactly 2 clicks.
            _previewMouseDownInfo.RecordDown(this, e);
            if (_previewMouseDownInfo.ClickCount == 2)
            {
                RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
                {
                    RoutedEvent = PreviewMouseDoubleClickEvent
                });
            }
        }

        private void DocumentManager_OnTextVerticalAlignmentChanged(object sender, ValueChangeEventArgs<VerticalAlignment> e)
        {
            // Writing the dependency property keeps TextVerticalAlignment in step with a change
            // that started in the DocumentManager. The routed event is then raised with this
            // editor as its source.
            TextVerticalAlignment = e.NewValue;
            var args = new ValueChangedRoutedEventArgs<VerticalAlignment>(TextVerticalAlignmentChangedEvent, e.OldValue, e.NewValue, this);
            RaiseEvent(args);
        }

        private void DocumentManager_OnDocumentChanged(object sender, CharChangeEventArgs e)
        {
            // With ext char editing off, the Text dependency property is refreshed from the
            // document after every change. That write reaches ChangeTextInner, which returns early
            // when every char is a TextChar and the text already matches, so the write-back does
            // not edit the document again.
            if (!this.IsExtCharEditSupported)
            {
                Text = DocumentManager.CharsManager.GetText(0, CharCount);
            }
            RaiseEvent(new CharChangeRoutedEventArgs(DocumentChangedEvent, e, this));
        }

        private void DocumentManager_OnSizeToContentChanged(object sender, ValueChangeEventArgs<SizeToContent> e)
        {
            // Copies the DocumentManager's new SizeToContent into the dependency property before
            // raising SizeToContentChanged with the old and new values.
            SizeToContent = e.NewValue;
            RaiseEvent(new ValueChangedRoutedEventArgs<SizeToContent>(SizeToContentChangedEvent, e.OldValue, e.NewValue, this));
        }

        private void DocumentManager_OnArrangingTypeChanged(object sender, ValueChangeEventArgs<ArrangingType> e)
        {
            // Steps in order: sync the dependency property, swap the control's width and height
            // for the new orientation, switch the TextView to the layer for that orientation, then
            // raise ArrangingTypeChanged.
            ArrangingType = e.NewValue;
            HandlerControlSize(e.NewValue, e.OldValue);
            _textLayer.SwitchTextLayer(e.NewValue);
            var args = new ValueChangedRoutedEventArgs<ArrangingType>(ArrangingTypeChangedEvent, e.OldValue, e.NewValue, this);
            RaiseEvent(args);
        }

        /// <summary>
        /// Switching from horizontal, or back to it, turns the control by swapping axes. With
        /// Manual sizing, a 200 by 100 editor becomes 100 by 200. With content sizing only the
        /// fixed axis is carried over; horizontal to vertical with SizeToContent.Width copies the
        /// old Height into Width. A change between two non-horizontal types changes nothing.
        /// </summary>
        private void HandlerControlSize(ArrangingType newValue, ArrangingType oldValue)
        {
            if (oldValue == ArrangingType.Horizontal)
            {
                if (SizeToContent == SizeToContent.Manual)
                {
                    var temp = Width;
                    Width = Height;
                    Height = temp;
                }
                else if (SizeToContent == SizeToContent.Width)
                {
                    Width = Height;
                }
                else if (SizeToContent == SizeToContent.Height)
                {
                    Height = Width;
                }
            }
            else if (newValue == ArrangingType.Horizontal)
            {
                if (SizeToContent == SizeToContent.Manual)
                {
                    var temp = Width;
                    Width = Height;
                    Height = temp;
                }
                else if (SizeToContent == SizeToContent.Width)
                {
                    Height = Width;
                }
                else if (SizeToContent == SizeToContent.Height)
                {
                    Width = Height;
                }
            }
        }
        #endregion

        #region Richtext

        [NotNull]
        public virtual RichTextSaveInfo GetRichText()
        {
            // All serialisation is delegated to the StorageManager created with this editor.
            return _storageManager.GetRichText();
        }

        [NotNull]
        public TextEditorProperty GetFormatPaintProperty()
        {
            // Read-only mode uses the first paragraph and the run at offset 0, or that paragraph's
            // default run when there are no chars. When editing with no selection it uses the
            // current run and paragraph properties. Otherwise it uses the run one past the
            // selection's front offset and the first paragraph the selection touches. Each value
            // is cloned before it is returned.
            var property = new TextEditorProperty();
            if (!IsEditable)
            {
                var paragraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(0);
                var runProperty = paragraphProperty.DefaultRunProperty;
                if (DocumentManager.CharsManager.CharCount > 0)
                {
                    runProperty = DocumentManager.PropertyManager.GetRunProperty((DocumentOffset)0);
                }
                property.RunProperty = runProperty.Clone();
                property.ParagraphProperty = paragraphProperty.Clone();
                property.TextVerticalAlignment = DocumentManager.TextVerticalAlignment;
            }
            else if (DocumentManager.Selection.IsEmpty)
            {
                property.RunProperty = DocumentManager.PropertyManager.CurrentRunProperty.Clone();
                property.ParagraphProperty = DocumentManager.PropertyManager.CurrentParagraphProperty.Clone();
                property.TextVerticalAlignment = TextVerticalAlignment;
            }
            else
            {
                property.RunProperty = DocumentManager.PropertyManager.GetRunProperty((DocumentOffset)(DocumentManager.Selection.FrontOffset.Offset + 1)).Clone();
                property.ParagraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(TextHelperInner.GetParagraphIndexBySegment(DocumentManager.CharsManager, DocumentManager.Selection.ToSegment(), true).First()).Clone();
                property.TextVerticalAlignment = TextVerticalAlignment;
            }

            return property;
        }

        public virtual void SetRichText([NotNull] RichTextSaveInfo richTextSaveInfo, bool withForceRedraw = true)
        {
            // Undo/redo is switched off while rich text is loaded, so the load is not recorded as
            // an undoable edit. The finally block restores the previous setting even if loading
            // throws.
            var originIsUndoRedoEnabled = this.IsUndoRedoEnabled;
            try
            {
                this.IsUndoRedoEnabled = false;
                _storageManager.SetRichText(richTextSaveInfo, withForceRedraw);
            }
            finally
            {
                this.IsUndoRedoEnabled = originIsUndoRedoEnabled;
            }
        }

        #endregion

        #region content in huge file
        /// <summary>
        /// 获取文本不折行状况下的宽度
        /// 主要给大量文本使用
        /// </summary>
        /// <returns></returns>
        public double CalcDocumentWidthWithoutWrapping()
        {
            return RenderManager.CalcDocumentWidthRenderInOneLine();
        }

        /// <summary>
        /// 获取最小的可显示文本所需要的宽度
        /// </summary>
        /// <returns></returns>
        public double CalcDocumentMinWidth()
        {
            return this.RenderManager.CalculateDocumentMinWidth();
        }

        /// <summary>
        /// 获取最小的可显示文本所需要的高度
        /// </summary>
        /// <returns></returns>
        public double CalcDocumentMinHeight()
        {
            return this.RenderManager.CalculateDocumentMinHeight();
        }

        /// <summary>
        /// 返回严格符合指定宽度所需要的高度
        /// 控件本身的宽高可能会有所不同，由换行逻辑导致。
        /// </summary>
        /// <param name="exactWidth"></param>
        /// <returns></returns>
        public double CalcDocumentHeightWithExactWidth(double exactWidth)
        {
            // Accepts 0 up to InnerTextContext.MaxWidth inclusive. Anything outside throws
            // ArgumentOutOfRangeException before any layout work is done.
            if (exactWidth < 0 || exactWidth > InnerTextContext.MaxWidth)
            {
                throw new ArgumentOutOfRangeException(nameof(exactWidth), $"exactWidth must between 0 to {InnerTextContext.MaxWidth}");
            }

            // Geometries are updated first. Then each paragraph is laid out again at the given
            // width and the visual heights are summed. The 0.001 added to the width absorbs
            // floating-point loss, so a line that exactly fits does not wrap; for exactWidth 120
            // the layout width is 120.001.
            this.RenderManager.UpdateGeometries();

            var editorWidth = exactWidth + 0.001; // precision loss
            var paragraph = this.DocumentManager.CharsManager.ParagraphTree.First();
            var result = 0.0;
            // This data is indexed by ParagraphNumber, so each paragraph gets the before-text data
            // stored for its own number.
            var preParagraphDatas = RenderManager.PreParagraphDatas();
            // The walk follows NextNode from the first paragraph until it reaches null. With three
            // paragraphs of heights 30, 45 and 30, the result is 105.
            while (paragraph != null)
            {
                var p = RenderManager.CreateParagraph(paragraph);
                p.ParagraphTextBeforeData = preParagraphDatas[paragraph.ParagraphNumber];
                p.BuildRenderData(editorWidth);
                result += p.VisualHeight;
                paragraph = paragraph.NextNode;
            }

            return result;
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Gets Run Bounds from documentOffsets
        /// </summary>
        /// <param name="segment">需要计算坐标的segment</param>
        /// <returns>runBounds</returns>
        public List<Rect> GetRunBoundsBySegment(ISegment segment)
        {
            return this.RenderManager.GetBoundsBySegment(segment);
        }

        /// <summary>
        /// 强制刷新
        /// </summary>
        public void ForceRedraw()
        {
            // Forwards to RenderManager.ForceRedraw, the same call the lazy initializer runs when
            // editing first starts.
            RenderManager.ForceRedraw();
        }

        /// <summary>
        /// Gets CaretOffset from position
        /// </summary>
        /// <param name="controlPosition">文本框坐标</param>
        /// <returns>位置最近的光标坐标位置</returns>
        public CaretOffset GetCaretOffsetByPosition(Point controlPosition)
        {
            return RenderManager.GetCaretOffsetByPosition(controlPosition);
        }

        /// <summary>
        /// Gets Run Bounds from caretOffset
        /// </summary>
        /// <param name="caretOffset">光标坐标</param>
        /// <returns>Run 的坐标</returns>
        public Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            return RenderManager.GetRunBoundsByCaretOffset(caretOffset);
        }

        /// <summary>
        /// Gets Run Bounds from documentOffset
        /// </summary>
        /// <param name="documentOffset">文本偏移</param>
        /// <returns>Run 的坐标</returns>
        public Rect GetRunBoundsByDocumentOffset(int documentOffset)
        {
            // The int is wrapped in a CaretOffset with only Offset set, so the other CaretOffset
            // fields, such as IsAtParagraphStart, keep their defaults.
            return RenderManager.GetRunBoundsByCaretOffset(new CaretOffset() { Offset = documentOffset });
        }

        /// <summary>
        /// Gets visual rect from documentOffset
        /// </summary>
        /// <param name="documentOffset">文本偏移</param>
        /// <returns>文本偏移所在行在控件中的坐标，及行高和行的宽度</returns>
        [Obsolete("请使用 GetLineVisualBounds 代替，此方法直接调用 GetLineVisualBounds 方法")]
        public Rect GetLineVisualBoundsByDocumentOffset(int documentOffset)
        {
            return GetLineVisualBounds(new DocumentOffset(documentOffset));
        }

        /// <summary>
        /// Gets visual rect from documentOffset
        /// </summary>
        /// <param name="documentOffset">文本偏移</param>
        /// <returns>文本偏移所在行在控件中的坐标，及行高和行的宽度</returns>
        public Rect GetLineVisualBounds(DocumentOffset documentOffset)
        {
            // In debug builds, a mismatch between document paragraphs and rendered paragraphs
            // throws, because line data would not match the text. Release builds skip this check.
            if (DebuggingProperties.IsDebug && ParagraphCount != RenderManager.Paragraphs.Count)
            {
                throw new InstanceNotReadyException("不能在文本完成渲染之前调用获取文本行信息，请尝试通过 Dispatcher 延迟到 Background 再调用此方法或通过调用ForceRedraw直接刷新");
            }

            var paragraphNode = GetParagraphNodeByDocumentOffset(documentOffset);
            // Paragraph numbers start at 1 and RenderManager.Paragraphs is a 0-based list, so the
            // index is ParagraphNumber - 1.
            var paragraph = RenderManager.Paragraphs[paragraphNode.ParagraphNumber - 1];
            var renderData = paragraph.GetLineRenderDataByDocumentOffset(documentOffset);
            double top = paragraph.VisualTop;

            // The left edge is the first-line indent when the offset lies on the paragraph's first
            // line, and the other-lines indent otherwise.
            double left = renderData.Equals(paragraph.LineRenderData.First())
                              ? paragraph.ParagraphTextBeforeData.FirstLineTextIndent
                              : paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent;

            // Top is the paragraph's VisualTop plus the heights of all lines before the line
            // found. With VisualTop 100 and earlier lines of 20 and 24, the third line starts at
            // 144.
            foreach (var data in paragraph.LineRenderData)
            {
                if (data.Equals(renderData))
                {
                    break;
                }

                top += data.Height;
            }

            return new Rect(left, top, renderData.Width, renderData.Height);
        }

        /// <summary>
        /// 设置光标文档开始的位置
        /// </summary>
        public void SetCaretOffsetToDocumentStart()
        {
            DocumentManager.CaretInfo.CurrentCaretOffset = CaretOffset.Default;
        }

        /// <summary>
        /// 设置光标到文档末尾的位置
        /// </summary>
        public void SetCaretOffsetToDocumentEnd()
        {
            // Places the caret at CharCount - 1, which is 9 for a ten-char document and -1 for an
            // empty one. TextHelperInner sets the paragraph-start flag for that offset before it
            // is assigned.
            var caretOffset = new CaretOffset { Offset = CharCount - 1 };
            caretOffset = TextHelperInner.UpdateCaretOffsetIsAtParagraphStart(DocumentManager, caretOffset);

            DocumentManager.CaretInfo.CurrentCaretOffset = caretOffset;
        }

        /// <summary>
        /// 设置光标到指定位置
        /// </summary>
        public void SetCaretOffsetToPosition(Point position)
        {
            // Uses the same position-to-caret mapping as GetCaretOffsetByPosition, then assigns
            // the result to CaretInfo.
            var caretOffset = RenderManager.GetCaretOffsetByPosition(position);
            DocumentManager.CaretInfo.CurrentCaretOffset = caretOffset;
        }

        /// <summary>
        /// 获取run属性
        /// </summary>
        /// <returns></returns>
        [Obsolete("请使用重载 GetRunProperty(DocumentOffset documentOffset) 代替")]
        public RunProperty GetRunProperty(int documentOffset)
            => this.GetRunProperty(new DocumentOffset(documentOffset));

        /// <summary>
        /// 获取run属性
        /// </summary>
        /// <returns></returns>
        public RunProperty GetRunProperty(DocumentOffset documentOffset)
        {
            // Returns the object produced by RunProperty.Clone, not the instance stored in the
            // PropertyManager.
            return this.DocumentManager.PropertyManager.GetRunProperty(documentOffset).Clone();
        }

        /// <summary>
        /// 确定集合中的所有段落属性是否均满足条件。
        /// 若函数无段落属性将返回 True
        /// </summary>
        /// <param name="func">用于测试每个元素是否满足条件的函数。</param>
        /// <returns>若文本中每个段落属性均满足条件将返回 True，否则将返回 False。</returns>
        /// <exception cref="ArgumentNullException">func为null引用（Null）。</exception>
        public bool ParagraphPropertiesAll(Func<ParagraphProperty, bool> func)
        {
            // Iterates the PropertyManager's ParagraphProperties and looks each entry up in
            // ParagraphPropDic. func therefore receives the stored objects themselves, not clones.
            return this.DocumentManager.PropertyManager.ParagraphProperties.All(x => func(this.DocumentManager
                .PropertyManager.ParagraphPropDic[x]));
        }

        /// <summary>
        /// 确定集合中的任意段落属性是否均满足条件。
        /// </summary>
        /// <param name="func">用于测试每个元素是否满足条件的函数。</param>
        /// <returns> 若文本中有一个及以上段落属性满足条件将返回 True，否则将返回 False。</returns>
        /// <exception cref="ArgumentNullException">func为null引用（Null）。</exception>
        public bool ParagraphPropertiesAny(Func<ParagraphProperty, bool> func)
        {
            // Stops at the first match. An empty collection yields false.
            return this.DocumentManager.PropertyManager.ParagraphProperties.Any(x => func(this.DocumentManager
                .PropertyManager.ParagraphPropDic[x]));
        }

        /// <summary>
        /// 通过 TextEditorProperty 控制 TextEditor 的样式
        /// </summary>
        /// <param name="property"></param>
        public void SetTextEditorProperty([NotNull] TextEditorProperty property)
        {
            // All property application is done by ApplyTextEditorPropertyHelper against this
            // editor.
            ApplyTextEditorPropertyHelper.SetTextEditorProperty(property, this);
        }

        /// <summary>
        /// 获取当前 TextEditor 的属性
        /// </summary>
        /// <returns></returns>
        public TextEditorProperty GetTextEditorProperty()
        {
            // Makes the same three-way choice as GetFormatPaintProperty and adds ArrangingType.
            // The read-only path reads the run at offset 0 directly. The selection path finds the
            // paragraph through the rendered paragraph at the selection's front offset.
            var property = new TextEditorProperty();
            if (!IsEditable)
            {
                property.RunProperty = DocumentManager.PropertyManager.GetRunProperty((DocumentOffset)0).Clone();
                property.ParagraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(0).Clone();
                property.TextVerticalAlignment = DocumentManager.TextVerticalAlignment;
                property.ArrangingType = DocumentManager.ArrangingType;
            }
            else if (DocumentManager.Selection.IsEmpty)
            {
                property.RunProperty = DocumentManager.PropertyManager.CurrentRunProperty.Clone();
                property.ParagraphProperty = DocumentManager.PropertyManager.CurrentParagraphProperty.Clone();
                property.TextVerticalAlignment = TextVerticalAlignment;
                property.ArrangingType = DocumentManager.ArrangingType;
            }
            else
            {
                property.RunProperty = DocumentManager.PropertyManager.GetRunProperty((DocumentOffset)(DocumentManager.Selection.FrontOffset.Offset + 1)).Clone();
                property.ParagraphProperty = DocumentManager.PropertyManager.GetParagraphProperty(RenderManager.GetParagraphByCaretOffset(DocumentManager.Selection.FrontOffset).ParagraphNode.ParagraphNumber - 1).Clone();
                property.TextVerticalAlignment = TextVerticalAlignment;
                property.ArrangingType = DocumentManager.ArrangingType;
            }

            return property;
        }

        /// <summary>
        /// 对文字大小进行缩放
        /// 此函数会遍历所有字符属性及段落属性，请勿频繁调用
        /// </summary>
        /// <param name="ratio"></param>
        public void ScaleFontSize(double ratio)
        {
            // Multiplies every stored font size: each paragraph's default run, each run in
            // RunPropDic, and the current run and paragraph defaults, then redraws. With ratio
            // 1.5, a size of 40 becomes 60.
            DocumentManager.PropertyManager.ParagraphPropDic.Values.ForEach(x => { x.DefaultRunProperty.FontSize *= ratio; });
            DocumentManager.PropertyManager.RunPropDic.Values.ForEach(x => { x.FontSize *= ratio; });
            CurrentRunProperty.FontSize *= ratio;
            CurrentParagraphProperty.DefaultRunProperty.FontSize *= ratio;
            RenderManager.Redraw();
        }

        /// <summary>
        /// 设置当前文本框为焦点
        /// </summary>
        public void Focus()
        {
            // Focuses the TextArea rather than this element, and hides the inherited Focus method.
            // Since the base method is not virtual, a caller holding a UIElement reference still
            // calls the base Focus.
            this._textArea.Focus();
        }

        /// <summary>
        /// 选择全部文字
        /// </summary>
        public void SelectAll()
        {
            DocumentManager.SelectAll();
        }

        /// <summary>
        /// 清除选区
        /// </summary>
        public void ClearSelection()
        {
            DocumentManager.ClearSelection();
        }

        /// <summary>
        /// 获取对应范围的文字
        /// </summary>
        /// <param name="offset">文档偏移</param>
        /// <param name="length">文字数</param>
        /// <returns>范围的文字</returns>
        [NotNull]
        public string GetText(int offset, int length)
        {
            // Throws InvalidOperationException in ext char mode. GetChars returns the char objects
            // instead.
            if (this.IsExtCharEditSupported)
            {
                throw new InvalidOperationException("Call 'GetChars' method please");
            }

            return DocumentManager.CharsManager.GetText(offset, length);
        }

        /// <summary>
        /// 获取指定范围的字符
        /// </summary>
        /// <param name="segment"></param>
        /// <returns></returns>
        public IEnumerable<ICharObject> GetChars(ISegment segment)
        {
            return GetChars(segment.FrontOffset, segment.Length);
        }

        /// <summary>
        /// 获取指定范围的字符
        /// </summary>
        /// <param name="offset">开始位置</param>
        /// <param name="length">长度</param>
        /// <returns>字符集</returns>
        public IEnumerable<ICharObject> GetChars(int offset, int length)
        {
            return DocumentManager.CharsManager.GetChars(offset, length);
        }

        /// <summary>
        /// 获取指定范围的文字
        /// </summary>
        /// <param name="segment">范围</param>
        /// <returns>指定范围的文字</returns>
        public string GetText(ISegment segment)
        {
            // Uses the segment's FrontOffset and Length, so the ext char check in GetText(int,
            // int) applies here too.
            return GetText(segment.FrontOffset, segment.Length);
        }

        /// <summary>
        /// 设置默认的粘贴类型
        /// </summary>
        /// <param name="pasteType">粘贴类型</param>
        public void SetDefaultPasteType(PasteType pasteType)
        {
            DocumentManager.DefaultPasteType = pasteType;
        }

        /// <summary>
        /// 删除文字
        /// </summary>
        /// <param name="segment">范围</param>
        public void RemoveTextWithUndoRedo([NotNull] ISegment segment)
        {
            // Removal is an edit with an empty replacement string.
            this.EditTextWithUndoRedo(segment, string.Empty);
        }

        /// <summary>
        /// 用指定文字替换指定范围的文字
        /// </summary>
        /// <param name="segment">范围</param>
        /// <param name="text">指定文字</param>
        public void EditTextWithUndoRedo([NotNull] ISegment segment, [NotNull] string text)
        {
            // Null arguments throw before the text is turned into char objects by GetCharsFromText
            // and handed to DocumentManager.EditChars.
            if (segment == null || text == null)
            {
                throw new ArgumentNullException();
            }

            this.DocumentManager.EditChars(segment, text.GetCharsFromText());
        }

        /// <summary>
        /// 替换指定范围的文字
        /// </summary>
        /// <param name="text">指定文字</param>
        public void EditTextWithUndoRedo([NotNull] string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            this.DocumentManager.EditChars(text.GetCharsFromText());
        }

        /// <summary>
        /// 用指定字符替换指定范围的字符
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="charObject"></param>
        public void EditCharWithUndoRedo([NotNull] ISegment segment, [NotNull] ICharObject charObject)
        {
            if (segment == null || charObject == null)
            {
                throw new ArgumentNullException();
            }

            this.DocumentManager.EditChar(segment, charObject);
        }

        public void EditCharWithUndoRedo([NotNull] ICharObject charObject)
        {
            if (charObject == null)
            {
                throw new ArgumentNullException(nameof(charObject));
            }

            this.DocumentManager.EditChar(charObject);
        }

        /// <summary>
        /// 使用 Richtext 替代编辑范围
        /// </summary>
        /// <param name="richTextProperty"></param>
        public void EditRichTextPropertyWithUndoRedo([NotNull] RichTextProperty richTextProperty)
        {
            if (richTextProperty == null)
            {
                throw new ArgumentNullException(nameof(richTextProperty));
            }

            // Rich replacement is used only when the property carries run properties. Otherwise
            // only its CharObjects replace the selection, as a plain edit. Both paths target the
            // current selection turned into a segment.
            if (richTextProperty.RunProperties.Any())
            {
                this.DocumentManager.ReplaceSelectionWithRichTextProperty(this.Selection.ToSegment(), richTextProperty);
            }
            else
            {
                this.DocumentManager.EditChars(this.Selection.ToSegment(), richTextProperty.CharObjects);
            }
        }

        /// <summary>
        /// 设置 Characters
        /// 目前使用场景为打开通知列表时使用
        /// </summary>
        /// <param name="chars"></param>
        public void SetChars(List<ICharObject> chars)
        {
            if (chars == null)
            {
                throw new ArgumentNullException(nameof(chars), "chars can not be null");
            }
            // Each char is cloned first, so the document is given the clones rather than the
            // caller's instances.
            var charObjects = chars.Select(x => (ICharObject)x.Clone()).ToList();
            // The whole range from 0 to CharCount is replaced with undo/redo off, and the caret is
            // moved to the document end. The finally block restores the previous undo setting even
            // if the edit throws.
            var originIsUndoRedoEnabled = this.IsUndoRedoEnabled;
            try
            {
                this.IsUndoRedoEnabled = false;
                this.DocumentManager.EditChars(new SimpleSegment(0, this.DocumentManager.CharsManager.CharCount), charObjects);
                this.DocumentManager.CaretInfo.CurrentCaretOffset = CaretNavigationHelper.GetDocumentEndCaretOffset(this.TextArea);
            }
            finally
            {
                this.IsUndoRedoEnabled = originIsUndoRedoEnabled;
            }
        }

        /// <summary>
        /// Gets paragraphNode by offset
        /// </summary>
        /// <param name="offset">文档偏移</param>
        /// <returns>对应偏移所属段落节点</returns>
        [Obsolete("请使用重载的GetParagraphNodeByDocumentOffset(DocumentOffset offset)代替")]
        public ParagraphNode GetParagraphNodeByDocumentOffset(int offset) => GetParagraphNodeByDocumentOffset(new DocumentOffset(offset));

        /// <summary>
        /// Gets paragraphNode by offset
        /// </summary>
        /// <param name="offset">文档偏移</param>
        /// <returns>对应偏移所属段落节点</returns>
        public ParagraphNode GetParagraphNodeByDocumentOffset(DocumentOffset offset)
        {
            return DocumentManager.CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(offset);
        }

        /// <summary>
        /// Gets paragraphNode  by index
        /// </summary>
        /// <param name="paragraphNumber">段落号</param>
        public ParagraphNode GetParagraphNodeByNumber(int paragraphNumber)
        {
            // Numbers start at 1. Only debug builds reject smaller values; release builds pass
            // them on to the paragraph tree.
            if (DebuggingProperties.IsDebug && paragraphNumber < 1)
            {
                throw new ArgumentException("段落编号从 1 开始", nameof(paragraphNumber));
            }

            return DocumentManager.CharsManager.ParagraphTree.GetParagraphNodeByNumber(paragraphNumber);
        }

        /// <summary>
        /// Gets paragraphProperty by paragraphNode
        /// </summary>
        /// <param name="paragraphNode"></param>
        /// <returns></returns>
        public ParagraphProperty GetParagraphProperty(ParagraphNode paragraphNode)
        {
            // Debug-only guard. The node must be the same instance the paragraph tree returns now
            // for its number, which rejects nodes captured before a later edit.
            if (DebuggingProperties.IsDebug)
            {
                var newParagraphNode = GetParagraphNodeByNumber(paragraphNode.ParagraphNumber);
                if (!ReferenceEquals(paragraphNode, newParagraphNode))
                {
                    throw new ArgumentException("[Debug] 必须传入存放在文本框里面的段落，且不能传入在文本框被进行修改之前的段落。如文本框已经修改文档，则需要重新获取段落再作为参数");
                }
            }

            // The property index is ParagraphNumber - 1, the same 1-to-0 shift used elsewhere in
            // this class.
            return this.DocumentManager.PropertyManager.GetParagraphProperty(paragraphNode.ParagraphNumber - 1);
        }

        /// <summary>
        /// Gets lineProperty by position
        /// </summary>
        /// <param name="documentOffset">文档偏移</param>
        /// <returns>文档偏移所对应的行属性</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("请使用 GetLineProperty 代替，此方法直接调用 GetLineProperty 方法")]
        public LineProperty GetLinePropertyByDocumentOffset(int documentOffset)
        {
            return GetLineProperty(new DocumentOffset(documentOffset));
        }

        /// <summary>
        /// Gets lineProperty by position
        /// </summary>
        /// <param name="documentOffset">文档偏移</param>
        /// <returns>文档偏移所对应的行属性</returns>
        public LineProperty GetLineProperty(DocumentOffset documentOffset)
        {
            // Needs rendered line info for the paragraph. A paragraph with no rendered line data
            // throws InvalidOperationException.
            var paragraphNode = GetParagraphNodeByDocumentOffset(documentOffset);
            var paragraph = RenderManager.Paragraphs[paragraphNode.ParagraphNumber - 1];
            if (!paragraph.ParagraphLineInfoRenderedData.Any())
            {
                throw new InvalidOperationException("you have to render Text before get lineproperty");
            }

            return paragraph.GetLinePropertyByDocumentOffset((int)documentOffset);
        }

        /// <summary>
        /// Gets document offset by position from runbounds
        /// </summary>
        /// <param name="position">文本框坐标</param>
        /// <returns>位置最近的RunBounds的坐标对应的文档偏移</returns>
        [Obsolete("请使用 GetDocumentOffsetFromRunBoundsPosition 代替，此方法内部直接调用 GetDocumentOffsetFromRunBoundsPosition 方法")]
        public int GetDocumentOffsetByPositionFromRunBounds(Point position)
        {
            return (int)GetDocumentOffsetFromRunBoundsPosition(position);
        }

        /// <summary>
        /// Gets document offset by position from runbounds
        /// </summary>
        /// <param name="position">文本框坐标</param>
        /// <returns>位置最近的RunBounds的坐标对应的文档偏移</returns>
        public DocumentOffset GetDocumentOffsetFromRunBoundsPosition(Point position)
        {
            return RenderManager.GetDocumentOffsetByPositionFromRunBounds(position);
        }

        /// <summary>
        /// 获取扩展字符的所有的 Bounds
        /// 为了解决选区范围过大问题
        /// </summary>
        public List<Rect> GetExtCharBounds<T>()
        {
            // Scans every char and takes the bounds of each one whose runtime type is T. The cost
            // grows with CharCount, and the bounds come from the last render.
            var result = new List<Rect>();

            for (int i = 0; i < this.CharCount; i++)
            {
                if (this.DocumentManager.CharsManager.GetCharAt(i) is T)
                {
                    var rect = this.GetRunBoundsByDocumentOffset(i);
                    result.Add(rect);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取扩展字符的所有的位置
        /// </summary>
        public List<int> GetExtCharIndexes<T>()
        {
            // Same scan as GetExtCharBounds, returning the matching offsets instead. With matching
            // chars at 3 and 7, the result is [3, 7].
            var result = new List<int>();

            for (int i = 0; i < this.CharCount; i++)
            {
                if (this.DocumentManager.CharsManager.GetCharAt(i) is T)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// 设置使用此缩进类型
        /// </summary>
        public void SetDefaultIndentType(IndentType indentType) { this.DocumentManager.DefaultIndentType = indentType; }

        /// <summary>
        /// 设置进行文本换行判断使用的正则表达式
        /// </summary>
        public void SetTextWrapContinuousPhraseRegexPattern([NotNull] string regexPattern)
        {
            // Null and empty patterns both throw ArgumentNullException.
            if (string.IsNullOrEmpty(regexPattern))
            {
                throw new ArgumentNullException(nameof(regexPattern));
            }

            this.DocumentManager.CharsManager.TextWrapContinuousPhraseRegexPattern = regexPattern;
        }

        /// <summary>
        /// 添加菜单项
        /// </summary>
        /// <param name="item"></param>
        public void AddContextMenuItem(MenuItem item)
        {
            this.TextArea.AddContextMenuItem(item);
        }

        /// <summary>
        /// The CacheMode is set on the editor and passed to the TextView, so both use the same
        /// cache setting.
        /// </summary>
        public void UpdateCacheMode(CacheMode cacheMode)
        {
            this.CacheMode = cacheMode;
            _textLayer.UpdateCacheMode(cacheMode);
        }

        /// <summary>
        /// 获取保存光标当前位置并在释放后恢复光标位置的对象
        /// </summary>
        /// <returns></returns>
        public CaretOffsetTransaction GetCaretOffsetTransaction() => new CaretOffsetTransaction(this, this.CaretInfo.CurrentCaretOffset);

        /// <summary>
        /// 获取记录文本框操作发生光标位置变化的对象
        /// </summary>
        /// <returns></returns>
        public CaretOffsetOperation GetCaretOffsetOperation(Action action)
        {
            // Captures the caret before and after action runs and returns both in one object. If
            // action throws, no operation is created and the exception propagates.
            var originCaretOffset = this.CaretInfo.CurrentCaretOffset;
            action();
            var newCaretOffset = this.CaretInfo.CurrentCaretOffset;
            return new CaretOffsetOperation(this, originCaretOffset, newCaretOffset);
        }
        #endregion Public Method

        #region Public Members

        /// <summary>
        /// 整个文档的尺寸
        /// </summary>
        public Size DocumentSize
        {
            get => _documentSize;
            private set
            {
                // DocumentOutlineBounds is computed from the RenderManager before anything
                // changes. DocumentSizeChanged fires only when the size differs. The outline check
                // is separate, so an outline change is reported even when the size stays the same.
                var originSize = _documentSize;
                var originDocumentOutlineBounds = DocumentOutlineBounds;
                if (originSize != value)
                {
                    _documentSize = value;
                    RaiseDocumentSizeChangedEvent(value, originSize);
                }

                // The computed bounds are passed as the new value and the cached bounds as the old
                // value. The cache is then updated, so the next render compares against these
                // bounds.
                if (originDocumentOutlineBounds != _documentOutlineBounds)
                {
                    RaiseDocumentOutlineBoundsChangedEvent(originDocumentOutlineBounds, _documentOutlineBounds);
                    _documentOutlineBounds = originDocumentOutlineBounds;
                }
            }
        }

        private void RaiseDocumentSizeChangedEvent(Size newValue, Size oldValue)
        {
            RaiseEvent(new ValueChangedRoutedEventArgs<Size>(DocumentSizeChangedEvent, oldValue, newValue, this));
        }

        private void RaiseDocumentOutlineBoundsChangedEvent(Rect newValue, Rect oldValue)
        {
            // The parameter order is new then old, while the event args take old then new, and the
            // call passes them in that order.
            RaiseEvent(new DocumentOutlineBoundsChangedRoutedEventArgs(DocumentOutlineBoundsChangedEvent, oldValue, newValue, this));
        }

        /// <summary>
        /// 整个文档的外包框
        /// 因为有下划线字迹设计
        /// </summary>
        public Rect DocumentOutlineBounds
        {
            get
            {
                // Horizontal: the box starts DeltaOutlineTop above the origin and keeps the
                // outline size. Vertical: it starts DeltaOutlineBottom to the left of the origin
                // with width and height swapped. An outline of 200 by 50 with DeltaOutlineBottom 3
                // becomes Rect(-3, 0, 50, 200).
                Size outlineSize = RenderManager.DocumentOutlineSize;

                if (ArrangingType == ArrangingType.Horizontal)
                {
                    return new Rect(new Point(0, -RenderManager.DeltaOutlineTop), outlineSize);
                }

                return new Rect(new Point(-RenderManager.DeltaOutlineBottom, 0), new Size(outlineSize.Height, outlineSize.Width));
            }
        }

        /// <summary>
        /// 带样式的文本集
        /// </summary>
        public List<ICharObject> Chars => DocumentManager.CharsManager.Chars.Select(x => (ICharObject)x.Clone()).ToList();

        /// <summary>
        /// 是否缓存字形路径
        /// </summary>
        public bool IsCharGeometryCacheable
        {
            get
            {
                // Forwards to the RenderManager. The flag is not stored anywhere else in the
                // editor.
                return this.RenderManager.IsCharGeometryCacheable;
            }
            set
            {
                this.RenderManager.IsCharGeometryCacheable = value;
            }
        }

        /// <summary>
        /// 获取或设置是否可编辑
        /// </summary>
        public bool IsEditable
        {
            get => (bool)this.GetValue(IsEditableProperty);
            set => this.SetValue(IsEditableProperty, value);
        }
        /// <summary>
        /// Gets or sets the size to content.
        /// </summary>
        public SizeToContent SizeToContent
        {
            get => (SizeToContent)this.GetValue(SizeToContentProperty);
            set => this.SetValue(SizeToContentProperty, value);
        }

        /// <summary>
        /// Gets or sets the line height.
        /// </summary>
        public double LineHeight
        {
            get => (double)this.GetValue(LineHeightProperty);
            set => this.SetValue(LineHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the line spacing strategy.
        /// </summary>
        public LineSpacingStrategy LineSpacingStrategy
        {
            get => (LineSpacingStrategy)this.GetValue(LineSpacingStrategyProperty);
            set => this.SetValue(LineSpacingStrategyProperty, value);
        }

        /// <summary>
        /// 获取或设置最大文本长度
        /// </summary>
        public int MaxLength
        {
            get => (int)this.GetValue(MaxLengthProperty);
            set => this.SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// 获取或设置文字的排列顺序
        /// </summary>
        public ArrangingType ArrangingType
        {
            get => (ArrangingType)this.GetValue(ArrangingTypeProperty);
            set => this.SetValue(ArrangingTypeProperty, value);
        }

        /// <summary>
        /// 文本框能够接受的输入类型
        /// </summary>
        public AcceptingInputTypes AcceptingInputType
        {
            get => (AcceptingInputTypes)this.GetValue(AcceptingInputTypeProperty);
            set => this.SetValue(AcceptingInputTypeProperty, value);
        }

        /// <summary>
        /// 文本框能够接受的输入类型的正则表达式
        /// </summary>
        public string AcceptingTypeRegex
        {
            get => (string)this.GetValue(AcceptingTypeRegexProperty);
            set => this.SetValue(AcceptingTypeRegexProperty, value);
        }

        /// <summary>
        /// 是否开启UndoRedo
        /// </summary>
        public bool IsUndoRedoEnabled
        {
            get => (bool)this.GetValue(IsUndoRedoEnabledProperty);
            set => this.SetValue(IsUndoRedoEnabledProperty, value);
        }

        /// <summary>
        /// 是否自动设置 Brush
        /// </summary>
        public bool IsAutoCaretBrush
        {
            get
            {
                return (bool)GetValue(IsAutoCaretBrushProperty);
            }
            set
            {
                SetValue(IsAutoCaretBrushProperty, value);
            }
        }

        /// <summary>
        /// 是否支持扩展字符串编辑
        /// </summary>
        public bool IsExtCharEditSupported
        {
            get => (bool)this.GetValue(IsExtCharEditSupportedProperty);
            set => this.SetValue(IsExtCharEditSupportedProperty, value);
        }

        /// <summary>
        /// 文本框内字符所拼的 String
        /// 兼用当文本框只显示纯文本时的 TextProperty
        /// </summary>
        public string Text
        {
            // The getter reads the document, not the dependency property, so it always reflects
            // the current chars even when the property value lags behind, as in ext char mode.
            get => DocumentManager.CharsManager.GetText(0, CharCount);
            set
            {
                // SetValue runs OnTextPropertyChanged only when the stored value changes. If it
                // already matched, the document may still differ, so the document text is compared
                // afterwards and the handler is called directly. If the callback already rewrote
                // the document, the texts match and nothing more happens.
                this.SetValue(TextProperty, value);
                var originValue = DocumentManager.CharsManager.GetText(0, CharCount);
                if (originValue != value)
                {
                    OnTextPropertyChanged(this, new DependencyPropertyChangedEventArgs(TextProperty, originValue, value));
                }
            }
        }

        /// <summary>
        /// ChangeText 出现的地方：
        /// 1. WorkSpace 进行打开及保存的 setTextSource 操作 => 80% 场景是 EMIO 进行组件的转换
        /// 编辑组件会细分，插入到不同的编辑组件
        /// 2. FlowchartTextBox  SourceTextBox 进行打开
        /// 3. schema 内容文本框 Content ApplicationTemplateInstanceName
        /// 4. RickTextBox Text 属性打开
        /// 5. cohs 使用缩放调用，此场景是否可控
        /// （数据中心发现按右下角缩放此代码执行）
        /// Text 是否应该是覆盖编辑而不是干掉原有的 Text
        /// 覆盖编辑的意思是原先的文本会叠加？还是把原有的文本保量，然后在尾部添加
        /// 现有逻辑采取的是干掉原有的文本
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value is converted with ToString. A null value reaches ChangeTextInner as null.
            var textEditor = (TextEditor)d;
            textEditor.ChangeTextInner(e.NewValue?.ToString());
        }

        /// <summary>
        ///  Gets or sets the horizontal text alignment.
        ///  获取或设置文本的水平对齐方式
        /// </summary>
        public TextAlignment TextHorizontalAlignment
        {
            get => (TextAlignment)this.GetValue(TextHorizontalAlignmentProperty);
            set => this.SetValue(TextHorizontalAlignmentProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的垂直对齐
        /// </summary>
        public VerticalAlignment TextVerticalAlignment
        {
            get => (VerticalAlignment)this.GetValue(TextVerticalAlignmentProperty);
            set => this.SetValue(TextVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的不透明度
        /// </summary>
        public double Opacity
        {
            get => (double)this.GetValue(OpacityProperty);
            set => this.SetValue(OpacityProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的相对伸缩尺寸
        /// </summary>
        public FontStretch FontStretch
        {
            get => (FontStretch)this.GetValue(FontStretchProperty);
            set => this.SetValue(FontStretchProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的字体名称
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
        public FontFamily FontFamily
        {
            get => (FontFamily)this.GetValue(FontFamilyProperty);
            set => this.SetValue(FontFamilyProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的字体名称
        /// </summary>
        public FontName FontName
        {
            get => (FontName)this.GetValue(FontNameProperty);
            set => this.SetValue(FontNameProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的字体大小
        /// </summary>
        public double FontSize
        {
            get => (double)this.GetValue(FontSizeProperty);
            set => this.SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的字体风格
        /// </summary>
        public FontStyle FontStyle
        {
            get => (FontStyle)this.GetValue(FontStyleProperty);
            set => this.SetValue(FontStyleProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的字体粗细
        /// </summary>
        public FontWeight FontWeight
        {
            get => (FontWeight)this.GetValue(FontWeightProperty);
            set => this.SetValue(FontWeightProperty, value);
        }

        /// <summary>
        /// 获取或设置文本的前景画刷
        /// </summary>
        public Brush Foreground
        {
            get => (Brush)this.GetValue(ForegroundProperty);
            set => this.SetValue(ForegroundProperty, value);
        }

        /// <summary>
        /// 设置字符的基线对齐方式
        /// </summary>
        public BaselineAlignment BaselineAlignment
        {
            // BaselineAlignment and TextWrapping have only setters on the CLR side. Their current
            // values can still be read with GetValue.
            set => this.SetValue(BaselineAlignmentProperty, value);
        }

        /// <summary>
        /// Text Wrap。
        /// </summary>
        public TextWrapping TextWrapping
        {
            set => this.SetValue(TextWrappingProperty, value);
        }
        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The wrapping mode is pushed into the PropertyManager as a document-wide setting,
            // then the layout is redrawn.
            var newValue = (TextWrapping)e.NewValue;
            var textEditor = (TextEditor)d;
            textEditor.DocumentManager.PropertyManager.TextWrapping = newValue;
            textEditor.RenderManager.Redraw();
        }

        /// <summary>
        /// 当前字符属性
        /// </summary>
        public RunProperty CurrentRunProperty => DocumentManager.PropertyManager.CurrentRunProperty;

        /// <summary>
        /// 当前段落属性
        /// </summary>
        public ParagraphProperty CurrentParagraphProperty => DocumentManager.PropertyManager.CurrentParagraphProperty;

        /// <summary>
        /// 文本框功能
        /// </summary>
        public Feature CurrentFeature => DocumentManager.CurrentFeature;

        /// <summary>
        /// 获取 Caret 对象
        /// </summary>
        public CaretManager CaretOperator => TextArea.Caret;

        /// <summary>
        /// 获取 Hyperlink 实例
        /// </summary>
        public HyperlinkOperator HyperlinkOperator => _hyperlinkOperator;

        /// <summary>
        /// 获取 Api 实例
        /// </summary>
        public LegacyApi LegacyApi => _legacyApi;

        /// <summary>
        /// Gets CaretInfo
        /// </summary>
        public CaretInfo CaretInfo => DocumentManager.CaretInfo;

        /// <summary>
        /// 选区对象
        /// </summary>
        public ISelection Selection => DocumentManager.Selection;

        /// <summary>
        /// 字符长度
        /// </summary>
        public int CharCount => DocumentManager.CharsManager.CharCount;

        /// <summary>
        /// 段落数量
        /// </summary>
        public int ParagraphCount => DocumentManager.CharsManager.ParagraphTree.ParagraphCount;

        /// <summary>
        /// 撤销重做的实体类
        /// </summary>
        public IUndoRedoProvider UndoRedo
        {
            get => DocumentManager.UndoRedo;
            set => DocumentManager.UndoRedo = value;
        }

        /// <summary>
        /// 默认的文本属性
        /// 订阅时间点在 Text Changed 之后
        /// 反订阅在 Text Changed 之前
        /// </summary>
        public RunProperty DefaultRunProperty
        {
            get => DocumentManager.PropertyManager.DefaultRunProperty;
            set => DocumentManager.PropertyManager.DefaultRunProperty = value;
        }

        /// <summary>
        /// 文本效果
        /// </summary>
        public EffectArgsCollection TextEffect
        {
            set
            {
                if (value == null)
                {
                    // Null throws ArgumentNullException. Otherwise EffectsArgs is applied through
                    // DocumentManager.ChangeProperty, in the same way the font setters in
                    // OnRenderPropertyChanged apply their values.
                    throw new ArgumentNullException(nameof(value));
                }

                DocumentManager.ChangeProperty(p => p.EffectsArgs = value);
            }
        }

        #endregion

        private static void OnTextVerticalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            textEditor.ChangeTextVerticalAlignmentInner((VerticalAlignment)e.NewValue);
        }

        private static void OnTextHorizontalAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (TextAlignment)e.NewValue;
            var textEditor = (TextEditor)d;
            // Alignment goes through DocumentManager.ChangeProperty, so that call decides which
            // paragraphs it reaches.
            textEditor.DocumentManager.ChangeProperty(p => p.TextAlignment = newValue);
        }

        private static void OnLineHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new value is turned back into a double through ToString and TryParse. It is
            // applied only if CurrentFeature has SetLineSpaceReadOnlyFeature; the line spacing is
            // then set and FixedLineSpacing reset to NaN.
            if (double.TryParse(e.NewValue.ToString(), out var lineSpace))
            {
                var textEditor = (TextEditor)d;
                if (textEditor.DocumentManager.CurrentFeature.HasFeature(Features.SetLineSpaceReadOnlyFeature))
                {
                    textEditor.DocumentManager.ChangeProperty(p =>
                    {
                        p.LineSpacing = lineSpace;
                        p.FixedLineSpacing = double.NaN;
                    });
                }
            }
        }

        private static void OnLineSpacingStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            // Parsed through ToString and Enum.TryParse. It is stored in the PropertyManager only
            // when SetLineSpacingStrategyReadOnlyFeature is present; otherwise only the dependency
            // property changes.
            if (Enum.TryParse<LineSpacingStrategy>(e.NewValue.ToString(), out var result))
            {
                if (textEditor.DocumentManager.CurrentFeature.HasFeature(Features.SetLineSpacingStrategyReadOnlyFeature))
                {
                    textEditor.DocumentManager.PropertyManager.LineSpacingStrategy = result;
                }
            }
        }

        private static void OnAutoCaretBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            textEditor.DocumentManager.CaretInfo.IsAutoBrush = (bool)e.NewValue;
        }

        private static void OnIsUndoRedoEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            // Keeps the DocumentManager flag in step. SetRichText, SetChars and ChangeTextInner
            // switch this property off and back on around bulk edits, and each toggle comes
            // through here.
            textEditor.DocumentManager.IsUndoRedoEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// 渲染相关的改变
        /// </summary>
        private static void OnRenderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A pattern-matched cast, so an owner that is not a TextEditor is ignored.
            if (d is not TextEditor textEditor)
            {
                return;
            }

            // Each branch reads the value back with GetValue and applies it with ChangeProperty.
            // Every case ends in a Redraw, including properties that have no branch of their own.
            if (e.Property == FontNameProperty)
            {
                var newValue = (FontName)textEditor.GetValue(FontNameProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.FontName = newValue);
            }
            else if (e.Property == FontSizeProperty)
            {
                var newValue = (double)textEditor.GetValue(FontSizeProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.FontSize = newValue);
            }
            else if (e.Property == OpacityProperty)
            {
                var newValue = (double)textEditor.GetValue(OpacityProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.Opacity = newValue);
            }
            else if (e.Property == FontStyleProperty)
            {
                var newValue = (FontStyle)textEditor.GetValue(FontStyleProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.FontStyle = newValue);
            }
            else if (e.Property == FontWeightProperty)
            {
                var newValue = (FontWeight)textEditor.GetValue(FontWeightProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.FontWeight = newValue);
            }
            else if (e.Property == ForegroundProperty)
            {
                var newValue = (Brush)textEditor.GetValue(ForegroundProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.Foreground = newValue);
            }
            else if (e.Property == FontStretchProperty)
            {
            }
            else if (e.Property == BaselineAlignmentProperty)
            {
                var newValue = (BaselineAlignment)textEditor.GetValue(BaselineAlignmentProperty);
                textEditor.DocumentManager.ChangeProperty(p => p.BaselineAlignment = newValue);
            }

            textEditor.RenderManager.Redraw();
        }

        private static void OnSizeToContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            // Only the DocumentManager is updated here. The control's size changes when
            // ModifyEditorSize runs after a render.
            textEditor.DocumentManager.SizeToContent = (SizeToContent)e.NewValue;
        }

        private static void OnAcceptingTypeRegexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value throws ArgumentNullException. Any string, including the empty default,
            // is passed to the DocumentManager.
            var manager = ((TextEditor)d).DocumentManager;
            var value = e.NewValue?.ToString();
            if (value == null)
            {
                throw new ArgumentNullException(nameof(e.NewValue), "AcceptingTypeRegex can not be null");
            }

            manager.AcceptingTypeRegexString = value;
        }

        private static void OnAcceptingInputTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = ((TextEditor)d).DocumentManager;
            manager.AcceptingInputType = (AcceptingInputTypes)e.NewValue;
        }

        private static void OnIsEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textEditor = (TextEditor)d;
            textEditor.ChangeIsEditableInner((bool)e.NewValue);
        }

        private static void TextEditor_OnArrangingTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            // Only the DocumentManager is told here. When it raises ArrangingTypeChanged,
            // DocumentManager_OnArrangingTypeChanged performs the resize and the layer switch.
            editor.DocumentManager.ArrangingType = (ArrangingType)e.NewValue;
        }

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            editor.DocumentManager.MaxLength = (int)e.NewValue;
        }

        private static void OnIsExtCharEditSupportedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            editor.DocumentManager.IsExtCharEditSupported = (bool)e.NewValue;
        }

        /// <summary>
        /// Reads the DocumentManager's old value before overwriting it, and always redraws.
        /// TextVerticalAlignmentChanged is raised only when the value differs from that old value.
        /// </summary>
        private void ChangeTextVerticalAlignmentInner(VerticalAlignment value)
        {
            var textVerticalAlignment = value;
            var originTextVerticalAlignment = DocumentManager.TextVerticalAlignment;
            DocumentManager.TextVerticalAlignment = textVerticalAlignment;
            RenderManager.Redraw();
            if (textVerticalAlignment != originTextVerticalAlignment)
            {
                RaiseEvent(new ValueChangedRoutedEventArgs<VerticalAlignment>(TextVerticalAlignmentChangedEvent, originTextVerticalAlignment, textVerticalAlignment));
            }
        }

        /// <summary>
        /// 内部覆写 Text 的方法
        /// </summary>
        private void ChangeTextInner(string text)
        {
            // Null is an error only in debug builds. Release builds treat it as an empty string,
            // which clears the document.
            if (text == null)
            {
                // 旧版本中，设置 text 为 null 会引起代码崩溃，此处修改变更可能导致 bug，故仅在调试下会抛出异常
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentNullException(nameof(text), "text can not be null 仅调试下抛出，请找张三");
                }
                else
                {
                    text = string.Empty;
                }
            }
            // 如果文本是动态的，字符集里面有非普通的字符，那么就直接设置
            if (this._documentManager.CharsManager.Chars.All(x => x is TextChar) && text == DocumentManager.CharsManager.GetText(0, CharCount))
            {
                return;
            }

            // The whole document is replaced with undo/redo off, and the caret goes to the
            // document end. The finally block restores the original undo setting.
            var originIsUndoRedoEnabled = this.IsUndoRedoEnabled;
            try
            {
                this.IsUndoRedoEnabled = false;
                EditTextWithUndoRedo(new SimpleSegment(0, DocumentManager.CharsManager.CharCount), text);
                DocumentManager.CaretInfo.CurrentCaretOffset = CaretNavigationHelper.GetDocumentEndCaretOffset(_textArea);
            }
            finally
            {
                this.IsUndoRedoEnabled = originIsUndoRedoEnabled;
            }
        }

        private void ChangeIsEditableInner(bool value)
        {
            // The DocumentManager flag is set first, so code run by EnterEdit or QuitEdit already
            // sees the new mode.
            DocumentManager.IsEditable = value;
            if (value)
            {
                EnterEdit();
            }
            else
            {
                QuitEdit();
            }
        }

        /// <summary>
        /// These three handlers turn TextArea hyperlink events into routed events. The edit and
        /// raise args carry only the Hyperlink from the TextArea's args.
        /// </summary>
        private void TextArea_OnAddHyperlink(object sender, EventArgs e) => this.RaiseEvent(new RoutedEventArgs(AddHyperlinkEvent));

        private void TextArea_OnEditHyperlink(object sender, InternalHyperlinkEventArgs eventArgs)
            => this.RaiseEvent(new HyperlinkRoutedEventArgs(eventArgs.Hyperlink, EditHyperlinkEvent));

        private void TextArea_OnRaiseHyperlink(object sender, InternalHyperlinkEventArgs eventArgs)
            => this.RaiseEvent(new HyperlinkRoutedEventArgs(eventArgs.Hyperlink, RaiseHyperlinkEvent));

        /// <summary>
        /// 获取所选中的CharObject的的属性反馈
        /// </summary>
        /// <returns>属性反馈</returns>
        public FeedbackProperty GetFeedbackProperty()
        {
            // Three cases. With no rendered paragraphs, an empty FeedbackProperty is returned. An
            // editable editor with an empty selection reports the current run and paragraph
            // properties. Otherwise the readers summarise the selection, or the whole document
            // when read-only. Vertical alignment and arrangement are added in the last two cases.
            var feedbackProperty = new FeedbackProperty();
            if (RenderManager.Paragraphs.Count == 0)
            {
                return feedbackProperty;
            }

            if (DocumentManager.IsEditable && DocumentManager.Selection.IsEmpty)
            {
                feedbackProperty.SetParagraphProperty(DocumentManager.PropertyManager.CurrentParagraphProperty);
                feedbackProperty.SetRunProperty(DocumentManager.PropertyManager.CurrentRunProperty);
            }
            else
            {
                // Run feedback is gathered before paragraph feedback, and both write into the same
                // feedbackProperty.
                GetRunPropertyFeedback(feedbackProperty);
                GetParagraphPropertyFeedback(feedbackProperty);
            }

            feedbackProperty.TextVerticalAlignment =
                DocumentManager.TextVerticalAlignment.ToTextVerticalAlignment();
            feedbackProperty.ArrangingType = DocumentManager.ArrangingType;

            return feedbackProperty;
        }

        /// <summary>
        /// Editable: the first and last paragraph indexes covered by the selection, first paragraph
        /// included. Read-only: all paragraphs, so three paragraphs give (0, 2). An editable editor
        /// reaches this method only with a non-empty selection, because GetFeedbackProperty handles
        /// the empty case itself.
        /// </summary>
        private (int first, int last) GetParagraphFrontOffset()
        {
            if (this.DocumentManager.IsEditable)
            {
                var paragraphIndexs = TextHelperInner.GetParagraphIndexBySegment(DocumentManager.CharsManager, DocumentManager.Selection.ToSegment(), includeFirstParagraph: true);
                var first = paragraphIndexs.First();
                var last = paragraphIndexs.Last();
                return (first, last);
            }
            else
            {
                var first = 0;
                var last = DocumentManager.CharsManager.ParagraphTree.ParagraphCount - 1;
                return (first, last);
            }
        }

        /// <summary>
        /// Editable: the selection's front and behind offsets. Read-only: (-1, CharCount - 1),
        /// which covers the whole document; ten chars give (-1, 9).
        /// </summary>
        private (int, int) GetRunOffset()
        {
            if (DocumentManager.IsEditable)
            {
                return (DocumentManager.Selection.FrontOffset.Offset, DocumentManager.Selection.BehindOffset.Offset);
            }
            else
            {
                return (-1, DocumentManager.CharsManager.CharCount - 1);
            }
        }

        private void GetParagraphPropertyFeedback(FeedbackProperty feedbackProperty)
        {
            var (first, last) = this.GetParagraphFrontOffset();
            // Seven paragraph readers each write their part into feedbackProperty for paragraphs
            // first through last, in array order.
            var paragraphReaders = new IPropertyFeedbackReader[]
                {
                    GetPropertyFeedbackReader<LineSpacingPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<TextAlignmentPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<TextMarkerStylePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ParagraphBeforeStylePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ParagraphAfterStylePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ParagraphIndentLevelPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ParagraphDirectionPropertyFeedbackReader>(),
                };

            foreach (var paragraphReader in paragraphReaders)
            {
                paragraphReader.GetSelectionPropertyToFeedbackProperty(this, first, last, feedbackProperty);
            }
        }

        private void GetRunPropertyFeedback(FeedbackProperty feedbackProperty)
        {
            var (first, last) = this.GetRunOffset();
            // Fifteen char-level readers, including the shadow and reflection effects, write into
            // the same feedbackProperty over the offset range from GetRunOffset, in array order.
            var charReaders = new IPropertyFeedbackReader[]
                {
                    GetPropertyFeedbackReader<FontWeightPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<FontNamePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<FontSizePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<FontVariantsPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<UnderlinePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<FontStylePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ForegroundPropertyFeedbackReader>(),

                    GetPropertyFeedbackReader<TextEffectsPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ShadowAnglePropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ShadowBlurPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ShadowOffsetPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ShadowOpacityPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ReflectionOpacityPropertyFeedbackReader>(),
                    GetPropertyFeedbackReader<ShadowBrushPropertyFeedbackReader>(),

                    GetPropertyFeedbackReader<OpacityPropertyFeedbackReader>(),
                };

            foreach (var charReader in charReaders)
            {
                charReader.GetSelectionPropertyToFeedbackProperty(this, first, last, feedbackProperty);
            }
        }

        /// <summary>
        /// Lazy per-type cache over the static dictionary. The first call for a type creates an
        /// instance with new T() and stores it, and later calls return that same instance to every
        /// editor. The dictionary is read and written without locking.
        /// </summary>
        private static T GetPropertyFeedbackReader<T>()
            where T : IPropertyFeedbackReader, new()
        {
            var key = typeof(T);
            if (PropertyFeedbackReaderCache.TryGetValue(key, out var readerObj))
            {
                return (T)readerObj;
            }

            readerObj = new T();
            PropertyFeedbackReaderCache[key] = readerObj;
            return (T)readerObj;
        }
    }
}
