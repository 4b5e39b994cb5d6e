/*
 * Selection box for text elements. It draws its frame dotted while the selected text element is
 * being edited, and turns a double click on a corner into a bubbling routed event for the host.
 * Subscriptions to the element's editing events and the corners' mouse presses are made on Loaded;
 * the element subscriptions are removed on Unloaded. A preview mouse press on the box makes the
 * text element quit editing. The transform callbacks of both interfaces do nothing, so
 * SelectionOperator calls them instead of hiding the box during transforms.
 */
using Sytazo.Diagnostics.Trace;
using Sytazo.Linq;
using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TextElement = Sytazo.Paint.Features.Elements.Texts.TextElement;
using TransformRoutedEventArgs = Sytazo.Paint.Framework.TransformRoutedEventArgs;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// 文本类型选择框：文本类型的选择框要实现和正常选择框不同的边框锚点外观
/// </summary>
public class TextSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
{
    private readonly ILogTracer LogTracer;
    #region 依赖属性
    /// <summary>
    /// 双击选择框锚点时触发的冒泡路由事件。
    /// </summary>
    public static readonly RoutedEvent OnTextSelectionBoxMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
        "OnTextSelectionBoxMouseDoubleClickEvent"
        , RoutingStrategy.Bubble
        , typeof(RoutedEventHandler)
        , typeof(TextSelectionBox));

    public event RoutedEventHandler OnTextSelectionBoxMouseDoubleClick
    {
        add => AddHandler(OnTextSelectionBoxMouseDoubleClickEvent, value);
        remove => RemoveHandler(OnTextSelectionBoxMouseDoubleClickEvent, value);
    }
    #endregion
    public TextSelectionBox()
    {
        Loaded += TextSelectionBox_Loaded;
        Unloaded += TextSelectionBox_Unloaded;
        LogTracer = Tracer.BuildLogTracer("选择框", "文本选择框", "文本元素");
    }
    private void BorderPoint_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // The first press of a double click has ClickCount 1 and is ignored; only the second press
        // raises the event.
        if (e.ClickCount == 2)
        {
            LogTracer.Debug("用户双击选择框");
            DragThumb_OnMouseDoubleClick(sender, e);
        }
    }
    private void TextSelectionBox_Unloaded(object sender, RoutedEventArgs e)
    {
        // Mirrors the subscriptions made in Loaded for the first selected element.
        if (SelectedElements.FirstOrDefault() is TextElement el)
        {
            el.EnterEditing -= TextElement_EnterEditing;
            el.QuitEditing -= TextElement_QuitEditing;
        }
    }
    private void TextSelectionBox_Loaded(object sender, RoutedEventArgs e)
    {
        // Handlers are removed before they are added, so each corner keeps one handler even when
        // Loaded fires more than once.
        this.Children.OfType<SelectionBoxCorner>().ForEach(x =>
        {
            x.MouseDown -= BorderPoint_MouseDown;
        });

        if (SelectedElements.FirstOrDefault() is TextElement textEl)
        {
            // If editing is already possible at load time, the frame starts dotted without waiting
            // for EnterEditing.
            if (textEl.TextEditor.IsEditable)
            {
                SetFrameLineDotted(true);
            }

            textEl.EnterEditing += TextElement_EnterEditing;
            textEl.QuitEditing += TextElement_QuitEditing;
        }

        this.Children.OfType<SelectionBoxCorner>().ForEach(x =>
        {
            x.MouseDown += BorderPoint_MouseDown;
        });
    }

    private void TextElement_QuitEditing(object sender, EventArgs e)
    {
        SetFrameLineDotted(false);
    }

    private void TextElement_EnterEditing(object sender, EventArgs e)
    {
        SetFrameLineDotted(true);
    }

    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
        // Any press on the box, corners included, ends text editing after the base handling.
        base.OnPreviewMouseDown(e);
        (SelectedElements.FirstOrDefault() as TextElement)?.QuitEdit();
    }
    private void DragThumb_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The event bubbles up from this box, and handlers further up decide what to do with the
        // double click.
        var eventArg = new RoutedEventArgs(OnTextSelectionBoxMouseDoubleClickEvent);
        LogTracer.Debug("触发 OnTextSelectionBoxMouseDoubleClickEvent 事件，由上层决定是否开始自动修改文本元素大小");
        RaiseEvent(eventArg);
    }
    void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
    {
    }

    void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
    {
    }

    void ISelectionTransformStyle.TransformStarted(TransformRoutedEventArgs args)
    {
    }

    void ISelectionTransformStyle.TransformDelta(TransformRoutedEventArgs args)
    {
    }

    void ISelectionTransformStyle.TransformCompleted(TransformRoutedEventArgs args)
    {
    }
}
