/*
 * Hosts one selection box as its child and places it over the selected elements using a
 * rotate-then-translate render transform. Bounds is the union of the elements' bounds and Rotation
 * is their average rotation. Bounds' change callback moves the translation and sizes measure and
 * arrange; Rotation's callback sets the angle. While loaded with exactly one selected element, it
 * follows that element's changes unless a transform is in progress. At the end of a transform it
 * resyncs through OnSelectionUpdated, which raises SelectionUpdated. An optional attachment
 * element is added as an extra child beside the box.
 */
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Features.SelectionBoxs;
/// <summary>集成了<see cref="ISelectionBox"/>并提供额外功能的类</summary>
[Obsolete("请使用ISelectionBox代替")]
internal sealed class SelectionOperator : FrameworkElement, ISelectionOperator, ISlideLayeredOperator, IDisposable
{
    internal SelectionOperator(ISelectionBox box)
    {
        this.box = box;
        // Created with this element as both visual and logical parent. The box added here becomes
        // a child of both kinds, and VisualChildrenCount, GetVisualChild and LogicalChildren all
        // read from this one collection.
        uiElementCollection = new UIElementCollection(this, this)
        {
            (UIElement)box
        };
        HorizontalAlignment = HorizontalAlignment.Left;
        VerticalAlignment = VerticalAlignment.Top;
        // Rotation turns around the centre of the rendered size, which MeasureOverride makes equal
        // to Bounds.Size.
        RenderTransformOrigin = new Point(.5, .5);
        // Rotation is added before translation, so the box turns about its own centre and is then
        // moved to Bounds' top-left. In the other order, the offset would be rotated as well.
        transformGroup.Children.Add(rotateTransform);
        transformGroup.Children.Add(translateTransform);
        RenderTransform = transformGroup;
        // Starting values are read from the selected elements. Bounds' change callback copies the
        // new top-left into the translate transform.
        Bounds = ElementsBounds;
        Rotation = ElementsRotation;
        Focusable = true;
        FocusVisualStyle = null;
        // The handlers add and remove the single-element property listener, so it lives only while
        // this element is in the tree.
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    ///当前选中的元素的选择框产生了变化时触发。
    /// </summary>
    public event EventHandler<EventArgs>? SelectionUpdated;

    /// <summary>
    /// 释放资源。
    /// </summary>
    public void Dispose()
    {
        // Clearing the collection removes both the box and any attachment as children of this
        // element.
        uiElementCollection.Clear();
    }
    /// <summary>
    /// 获取选择操作器的子对象。
    /// </summary>
    /// <remarks>
    /// 默认情况下，选择操作器仅保留一个选择框。
    /// </remarks>
    public ISelectionBox Box => box;
    private readonly ISelectionBox box;
    /// <summary>
    /// 获取或设置选择操作器的附加对象。
    /// </summary>
    public UIElement Attachment
    {
        get => (UIElement)GetValue(AttachmentProperty);
        set => SetValue(AttachmentProperty, value);
    }
    /// <summary>
    /// Shares the Attachment property with SelectionBoxBase. AffectsMeasure makes a new attachment
    /// start a new measure pass.
    /// </summary>
    public static readonly DependencyProperty AttachmentProperty = SelectionBoxBase.AttachmentProperty.AddOwner(typeof(SelectionOperator), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure
        , OnAttachmentChanged));

    private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        SelectionOperator selectionOperator = (SelectionOperator)d;

        UIElement? oldValue = (UIElement?)e.OldValue;

        UIElement? newValue = (UIElement?)e.NewValue;

        // The old value is removed before the new one is added, so at most the current attachment
        // sits beside the box. A null on either side, meaning the first set or a clear, skips that
        // step.
        if (oldValue is not null)
        {
            selectionOperator.uiElementCollection.Remove(oldValue);
        }
        if (newValue is not null)
        {
            selectionOperator.uiElementCollection.Add(newValue);
        }
    }
    /// <summary>
    /// 获取选择框选中的对象集合。
    /// </summary>
    public IList<Element> SelectedElements => box.SelectedElements;
    /// <summary>
    /// 选择操作器的子元素集合。
    /// </summary>
    private readonly UIElementCollection uiElementCollection;
    /// <summary>
    /// 在元素被附加了选择操作器时附加元素变化监听。
    /// </summary>
    /// <param name="sender">点击目标</param>
    /// <param name="e">路由事件参数</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // A listener is added only for a single selection; with zero or several elements, none is
        // added. Unloaded tests the same count, so removal happens only if the count is still one
        // then.
        if (Box.SelectedElements.Count == 1)
        {
            Box.SelectedElements.First().PropertyChanged += Element_PropertyChanged;
        }
    }
    /// <summary>
    /// 在元素被移除时移除选择操作器造成的元素变化监听。
    /// </summary>
    /// <param name="sender">点击目标</param>
    /// <param name="e">路由事件参数</param>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (Box.SelectedElements.Count == 1)
        {
            Box.SelectedElements.First().PropertyChanged -= Element_PropertyChanged;
        }
    }
    /// <summary>
    /// 元素发生变化的时候变化自己的坐标信息。
    /// </summary>
    private void Element_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // While a transform runs, the operator's own Bounds and Rotation are left alone.
        // NotifyTransformCompleted re-reads both afterwards.
        if (IsTransforming)
        {
            return;
        }
        // The incoming property name is compared with the registered names "Bounds" and
        // "Rotation". Any other property change is ignored.
        if (e.PropertyName == BoundsProperty.Name)
        {
            Bounds = ElementsBounds;
        }
        else if (e.PropertyName == RotationProperty.Name)
        {
            Rotation = ElementsRotation;
        }
    }
    protected override int VisualChildrenCount => uiElementCollection.Count;
    protected override Visual GetVisualChild(int index) => uiElementCollection[index];
    protected override IEnumerator LogicalChildren => uiElementCollection.GetEnumerator();
    protected override Size MeasureOverride(Size availableSize)
    {
        // Children are measured and arranged at Bounds.Size rather than the offered size, so the
        // box always matches the elements' union rectangle. Position comes only from the translate
        // transform.
        var size = Bounds.Size;
        uiElementCollection.OfType<UIElement>().ForEach(x => x.Measure(size));
        return size;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var size = Bounds.Size;
        uiElementCollection.OfType<UIElement>().ForEach(x => x.Arrange(new(size)));
        return size;
    }
    /// <summary>
    /// 获取元素的外框。
    /// </summary>
    internal Rect ElementsBounds
    {
        get
        {
            Debug.Assert(box != null);
            // Rect.Empty is neutral for Union. For example, (0,0,10,10) and (20,5,10,10) give
            // (0,0,30,15). With no selected elements, the result stays Rect.Empty.
            var bounds = Rect.Empty;
            foreach (var element in box.SelectedElements)
            {
                bounds.Union(element.Bounds);
            }
            return bounds;
        }
    }
    /// <summary>
    /// 获取元素的旋转角度。
    /// </summary>
    internal double ElementsRotation => Box.SelectedElements.Count == 0 ? 0.0 : Box.SelectedElements.Average(element => element.Rotation);
    /// <summary>
    /// 获取或设置此操作器的外框。
    /// </summary>
    public Rect Bounds
    {
        get => (Rect)GetValue(BoundsProperty);
        set => SetValue(BoundsProperty, value);
    }
    public static readonly DependencyProperty BoundsProperty = DependencyProperty.Register(
        "Bounds", typeof(Rect), typeof(SelectionOperator), new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) =>
        {
            SelectionOperator op = (SelectionOperator)o;
            // Only the top-left is used here; the size reaches layout through AffectsMeasure and
            // MeasureOverride.
            var value = (Rect)args.NewValue!;
            op.translateTransform.X = value.X;
            op.translateTransform.Y = value.Y;
        }));
    /// <summary>
    /// 获取或设置此操作器的旋转角度。
    /// </summary>
    public double Rotation
    {
        get => (double)GetValue(RotationProperty);
        set => SetValue(RotationProperty, value);
    }
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
        "Rotation", typeof(double), typeof(SelectionOperator), new FrameworkPropertyMetadata(0.0, (o, args) =>
        {
            SelectionOperator op = (SelectionOperator)o;
            var value = (double)args.NewValue!;
            // Only the angle changes; no relayout is requested for rotation.
            op.rotateTransform.Angle = value;
        }));
    /// <summary>
    /// 选择框的变换组
    /// </summary>
    private readonly TransformGroup transformGroup = new();
    /// <summary>
    /// 选择框的平移变换
    /// </summary>
    private readonly TranslateTransform translateTransform = new();
    /// <summary>
    /// 选择框的旋转变换
    /// </summary>
    private readonly RotateTransform rotateTransform = new();
    /// <summary>
    /// 当前选中的元素的选择框产生了变化时触发。
    /// </summary>
    public void OnSelectionUpdated()
    {
        // Bounds and rotation are refreshed before the box refresh and the event, so
        // SelectionUpdated handlers see the new values.
        Bounds = ElementsBounds;
        Rotation = ElementsRotation;
        (Box as IRefreshSelectionBox)?.OnRefresh();
        SelectionUpdated?.Invoke(this, EventArgs.Empty);
    }


    /// <summary>
    /// 获取或设置元素是否正在经历变换过程
    /// </summary>
    public bool IsTransforming { get; private set; }
    /// <summary>
    /// 通知选择操作器或选择框元素变换开始及其参数
    /// </summary>
    public void NotifyTransformStarted(TransformRoutedEventArgs args)
    {
        IsTransforming = true;
        // A box without ISelectionTransformStyle is hidden for the length of the transform. A box
        // that implements it decides its own look.
        if (Box is not ISelectionTransformStyle sensitive)
        {
            Box.Opacity = 0.0;
        }
        else
        {
            sensitive.TransformStarted(args);
        }

    }
    /// <summary>
    /// 通知选择操作器或选择框元素变换完成及其参数
    /// </summary>
    public void NotifyTransformCompleted(TransformRoutedEventArgs args)
    {
        IsTransforming = false;
        if (Box is not ISelectionTransformStyle sensitive)
        {
            Box.Opacity = 1.0;
        }
        else
        {
            sensitive.TransformCompleted(args);
        }

        // Element changes were ignored while IsTransforming was true, so the final state is
        // re-read here.
        OnSelectionUpdated();
    }
    /// <summary>
    ///  通知选择操作器元素变换开始时机及其参数。
    /// </summary>
    /// <param name="args"></param>
    public void NotifyTransformStarting(TransformRoutedEventArgs args)
    {
    }
}
