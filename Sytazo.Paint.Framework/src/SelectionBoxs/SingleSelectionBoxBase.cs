/*
 * Draws a selection frame that sizes itself to the combined outline of the selected elements and
 * moves there through a TranslateTransform rather than through layout offsets. Setting
 * SelectedElements, calling OnSelectionUpdated or running a measure pass recomputes Bounds from
 * ElementBounds. A size change re-runs layout, while a position-only change just moves the
 * transform. Children hosts the Attachment and any content, sized to the bounds. Transform
 * notifications toggle IsTransforming and either delegate to ISelectionTransformStyle or hide and
 * show the box through opacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework.SelectionBoxs;
/// <summary>
/// 表示单个选择工具基类
/// </summary>
[ContentProperty(nameof(Children))]
public class SingleSelectionBoxBase : FrameworkElement, ISelectionOperator, ISlideLayeredOperator, IDisposable, ISelectionBox
{
    /// <summary>标识 <see cref="Attachment"/> 依赖属性</summary>
    public static readonly DependencyProperty AttachmentProperty
        = SelectionBoxBase.AttachmentProperty.AddOwner(
            typeof(SingleSelectionBoxBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAttachmentChanged)
        );

    /// <summary>
    /// This is the tolerance for comparing bounds, so changes smaller than a hundredth of a unit
    /// are ignored.
    /// </summary>
    private const double DefaultPrecision = 0.01;

    #region ctor

    public SingleSelectionBoxBase()
    {
        // In the designer this early return leaves _translateTransform and Children null. The
        // layout overrides return an empty size and the child overrides null-check Children for
        // that reason.
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return;
        }
        // 只有在创建的时候的初始化
        HorizontalAlignment = HorizontalAlignment.Left;
        VerticalAlignment = VerticalAlignment.Top;
        // One transform instance is kept, so Bounds only updates its X and Y in place.
        _translateTransform = new TranslateTransform();
        RenderTransform = _translateTransform;
        // This is passed as both visual and logical parent, so added children join both trees.
        Children = new UIElementCollection(this, this);
    }

    #endregion

    /// <inheritdoc />
    public event EventHandler<EventArgs>? SelectionUpdated;

    /// <inheritdoc />
    public event EventHandler<EventArgs>? SelectedElementChanged;

    #region SelectedElements 当前选中的元素

    private IList<Element>? _selectedElements;
    public IList<Element>? SelectedElements
    {
        get => _selectedElements;
        set
        {
            _selectedElements = value;
            // Bounds is recomputed before SelectedElementChanged is raised, so handlers already
            // see the new frame.
            UpdateBounds();
            SelectedElementChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    #endregion



    #region 是否正在变换

    private bool _isTransforming;

    /// <inheritdoc />
    public bool IsTransforming
    {
        get => _isTransforming;
        private set => _isTransforming = value;
    }

    #endregion

    #region Box 选择工具PART

    /// <inheritdoc />
    public ISelectionBox Box => this;

    #endregion

    #region Attachment 选择工具边框附件

    private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var selectionBoxBase = (SingleSelectionBoxBase)d;
        // The old attachment is removed before the new one is added, so only the current
        // attachment stays hosted.
        if (e.OldValue is UIElement oldValue)
        {
            selectionBoxBase.Children.Remove(oldValue);
        }

        if (e.NewValue is UIElement newValue)
        {
            selectionBoxBase.Children.Add(newValue);
        }
    }

    public UIElement? Attachment
    {
        get => (UIElement)GetValue(AttachmentProperty);
        set => SetValue(AttachmentProperty, value);
    }

    #endregion

    #region Children

    public UIElementCollection Children { get; private set; } = null!;

    #endregion

    #region Bounds 当前选择工具边界

    private Rect _bounds;
    private readonly TranslateTransform _translateTransform;

    public Rect Bounds
    {
        get => _bounds;
        set
        {
            // For example, old (0,0,100,50) and new (0.005,0,100,50) count as equal. Nothing is
            // updated, not even _bounds.
            if (Nearly.Equals(_bounds, value, DefaultPrecision)) { return; }
            // For example, going from 100×50 to 120×50 moves the transform and invalidates
            // measure, so children are re-measured at the new size.
            if (!Nearly.Equals(_bounds.Size, value.Size, DefaultPrecision))
            {
                _translateTransform.X = value.X;
                _translateTransform.Y = value.Y;
                InvalidateMeasure();
            }
            else if (!Nearly.Equals(_bounds.Location, value.Location, DefaultPrecision))
            {
                // 仅改变位置
                _translateTransform.X = value.X;
                _translateTransform.Y = value.Y;
            }
            _bounds = value;
        }
    }

    #endregion

    #region Rotation

    private double _rotation;

    public double Rotation
    {
        get => _rotation;
        set => _rotation = value;
    }
    #endregion

    #region Notify...
    /// <inheritdoc />
    public void NotifyTransformCompleted(TransformRoutedEventArgs args)
    {
        // TransformCompleted on a style box runs once, through the type check below.
        IsTransforming = false;
        // Box returns this, so the check asks whether the concrete subclass implements the style
        // interface. Otherwise opacity is restored to the 1 that was hidden at start.
        if (Box is ISelectionTransformStyle transformStyle)
        {
            transformStyle.TransformCompleted(args);
        }
        else
        {
            ((UIElement)Box).Opacity = 1;
        }
        // Rotation is only stored here; it is cleared before listeners are notified.
        Rotation = 0;

        OnSelectionUpdated();
    }

    /// <inheritdoc />
    public void NotifyTransformStarting(TransformRoutedEventArgs args)
    {
    }

    /// <inheritdoc />
    public void NotifyTransformStarted(TransformRoutedEventArgs args)
    {
        // This mirrors NotifyTransformCompleted: a plain box turns invisible for the duration of
        // the transform.
        IsTransforming = true;
        if (Box is ISelectionTransformStyle transformStyle)
        {
            transformStyle.TransformStarted(args);
        }
        else
        {
            ((UIElement)Box).Opacity = 0;
        }
    }

    #endregion

    /// <summary>
    /// It is computed from SelectedElements on every read, with no caching.
    /// </summary>
    public Rect ElementBounds => SelectedElements.GetOutlineExternalBounds(true);

    public void OnSelectionUpdated()
    {
        // The event fires before the bounds update, so handlers still read the previous Bounds.
        // The refresh then runs only if a subclass implements IRefreshSelectionBox.
        SelectionUpdated?.Invoke(this, EventArgs.Empty);
        UpdateBounds();
        (this as IRefreshSelectionBox)?.OnRefresh();
    }
    private void UpdateBounds()
    {
        // Any coordinate that DataValidator rejects becomes 0 before it reaches Bounds.
        static double GetValideValue(double value)
        {
            if (!DataValidator.IsDoubleValid(value))
            {
                return 0;
            }
            return value;
        }
        var oldBounds = ElementBounds;
        Bounds = new Rect(GetValideValue(oldBounds.Left), GetValideValue(oldBounds.Top), GetValideValue(oldBounds.Width), GetValideValue(oldBounds.Height));
    }

    #region VisualTree & LogicalTree

    /// <summary>
    /// The null checks cover design mode, where Children is never assigned.
    /// </summary>
    protected override int VisualChildrenCount => Children?.Count ?? 0;
    protected override Visual GetVisualChild(int index)
    {
        return Children[index];
    }

    protected override IEnumerator LogicalChildren => Children?.GetEnumerator() ?? Array.Empty<object>().GetEnumerator();

    #endregion

    protected override Size MeasureOverride(Size constraint)
    {
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return new Size();
        }
        // Recomputing here lets any layout pass pick up element movement even without an explicit
        // notification.
        UpdateBounds();
        var size = Bounds.Size;
        Children.OfType<UIElement>().ForEach(x => x.Measure(size));
        return size;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return new Size();
        }
        // Empty bounds arrange nothing and report a zero size.
        if (Bounds.IsEmpty)
        {
            return new Size();
        }
        var size = Bounds.Size;
        // Each child fills the whole bounds from the origin, because the position comes from the
        // render transform.
        Children.OfType<UIElement>().ForEach(x => x.Arrange(new Rect(size)));
        return size;
    }

    /// <summary>
    /// Only Children is cleared, which detaches the attachment. Event subscribers and the selection
    /// remain.
    /// </summary>
    public void Dispose()
    {
        Children.Clear();
    }

    /// <summary>
    /// A null clip keeps any parts of children drawn outside the bounds visible.
    /// </summary>
    protected override Geometry? GetLayoutClip(Size layoutSlotSize) => null;

    protected override AutomationPeer? OnCreateAutomationPeer()
    {
        return new SelectionBoxAutomationPeer(this);
    }
}
