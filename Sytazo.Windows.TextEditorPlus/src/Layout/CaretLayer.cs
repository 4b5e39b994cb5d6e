/*
 * Hosts the caret element as the single visual child of the caret layer and drives its visibility.
 * SetCaret stores the caret info, arranges the element at the caret bounds and leaves it hidden.
 * ShowCaret, HideCaret and ReverseCaretVisibility then switch it on and off, and
 * ReverseCaretVisibility gives the blink cycle. The element is in the visual list from
 * construction, but it is registered as a visual child only when InitializeUntilEditable runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Windows.TextEditorPlus.Core;

namespace Sytazo.Windows.TextEditorPlus.Layout;

/// <summary>
/// 光标图层
/// </summary>
internal class CaretLayer : Layer, ILazyInitialize
{
    private CaretInfo? _caretInfo;
    private readonly CaretElement _caretElement;
    // ReSharper disable once ConvertToAutoProperty
    protected override int VisualChildrenCount => _visuals.Count;
    /// <summary>
    /// Backs VisualChildrenCount and GetVisualChild and holds just the caret element, so the count
    /// is 1 and only index 0 is valid.
    /// </summary>
    private readonly List<UIElement?> _visuals = new();

    internal CaretLayer() : base(KnownLayer.Caret)
    {
        _caretElement = new CaretElement();
        _visuals.Add(_caretElement);
    }

    public void InitializeUntilEditable()
    {
        AddVisualChild(_caretElement);

    }

    public void InitializeUntilNotEmpty()
    {
    }

    /// <summary>
    /// 设置光标显示
    /// </summary>
    /// <param name="caretInfo">要显示的光标</param>
    internal void SetCaret(CaretInfo caretInfo)
    {
        // Must be set before ArrangeCaret, which reads the field. A deferred arrange reads the
        // field when it runs, so a newer SetCaret before then wins.
        _caretInfo = caretInfo;
        ArrangeCaret();

        // Hidden keeps the element's layout slot. A following ReverseCaretVisibility turns Hidden
        // into Visible, so the next blink shows the caret at its new place.
        _caretElement.Visibility = Visibility.Hidden;
        _caretElement.SetCaretInfo(caretInfo);
    }

    /// <summary>
    /// 显示光标
    /// </summary>
    internal void ShowCaret()
    {
        _caretElement.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// 隐藏光标
    /// </summary>
    internal void HideCaret()
    {
        _caretElement.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// 反转光标的显隐性
    /// </summary>
    internal void ReverseCaretVisibility()
    {
        // Cycle: Hidden goes to Visible, Visible goes to Collapsed, and Collapsed goes back to
        // Visible. After the first toggle the caret alternates between Visible and Collapsed.
        switch (_caretElement.Visibility)
        {
            case Visibility.Hidden:
                _caretElement.Visibility = Visibility.Visible;
                break;

            case Visibility.Visible:
                _caretElement.Visibility = Visibility.Collapsed;
                break;

            case Visibility.Collapsed:
                _caretElement.Visibility = Visibility.Visible;
                break;
        }
    }

    private void ArrangeCaret()
    {
        // When the element's arrange is not valid, the arrange is queued on the dispatcher instead
        // of being done at once.
        if (!_caretElement.IsArrangeValid)
        {
            Dispatcher.InvokeAsync(() => _caretElement.Arrange(_caretInfo!.Bounds));
        }
        else
        {
            _caretElement.Arrange(_caretInfo!.Bounds);
        }
    }

    protected override Visual GetVisualChild(int index)
    {
        return _visuals[index];
    }
}
