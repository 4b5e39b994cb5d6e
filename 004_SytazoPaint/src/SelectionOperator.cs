/*
 * Hosts a selection box as a focusable visual child, plus an optional Attachment, and places it
 * over the selected elements. Bounds holds their union: its X and Y drive a translate transform
 * and its size drives measure and arrange. Rotation, the average element rotation, drives a rotate
 * transform about the centre. Both are recomputed by OnSelectionUpdated, by single-element
 * property changes outside a transform, and when a transform completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Mezzo.Extensions;
using Sytazo.Paint.Extensions;
using Sytazo.Paint.SelectionBoxs;
using Vector = System.Windows.Vector;
namespace Sytazo.Paint {
  /// <summary>
  /// 选择操作器
  /// </summary>
  internal sealed class SelectionOperator : FrameworkElement, ISelectionOperator, ISlideLayeredOperator, ISelectionBoxSizeLimit, IDisposable {
    /// <summary>
    /// The box must be a UIElement and must select at least one element, because Average in
    /// ElementsRotation throws on an empty list.
    /// </summary>
    internal SelectionOperator(ISelectionBox box) {
      _box     = box;
      _children = new UIElementCollection(this, this) {
        (UIElement)box,
      };

      // Left and top alignment keep the element at its parent's origin, so the translate transform
      // alone sets its position.
      base.HorizontalAlignment = HorizontalAlignment.Left;
      base.VerticalAlignment   = VerticalAlignment.Top;
      RenderTransformOrigin    = new Point(0.5, 0.5);

      // Rotate comes before translate, and RenderTransformOrigin is at the centre. The box turns
      // about its own middle and then moves to Bounds.X, Bounds.Y.
      _transformGroup.Children.Add(_rotateTransform);
      _transformGroup.Children.Add(_translateTransform);
      RenderTransform = _transformGroup;

      Bounds   = ElementsBounds;
      Rotation = ElementsRotation;

      Focusable       = true;
      FocusVisualStyle = null;
      Loaded          += OnLoaded;
      Unloaded        += OnUnloaded;
    }

    public void Dispose() {
      _children.Clear();
    }

    public ISelectionBox Box {
      get { return _box; }
    }

    public event EventHandler<EventArgs> SelectionUpdated;

    /// <summary>
    /// 选择框附加的对象
    /// </summary>
    public UIElement Attachment {
      get { return (UIElement)GetValue(AttachmentProperty); }
      set { SetValue(AttachmentProperty, value); }
    }

    public static readonly DependencyProperty AttachmentProperty =
      SelectionBoxBase.AttachmentProperty.AddOwner(typeof(SelectionOperator),
                                                   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                 OnAttachmentChanged));

    /// <summary>
    /// Swaps the old attachment for the new one in the child collection, keeping only the current
    /// attachment beside the box.
    /// </summary>
    private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var op = (SelectionOperator)d;

      var oldVisual = (UIElement)e.OldValue;
      var newVisual = (UIElement)e.NewValue;

      if (oldVisual != null) {
        op._children.Remove(oldVisual);
      }

      if (newVisual != null) {
        op._children.Add(newVisual);
      }
    }

    Size ISelectionBoxSizeLimit.MinSize {
      get {
        // A box that implements ISelectionBoxSizeLimit supplies the size; otherwise its MinWidth
        // and MinHeight are used.
        var size   = (_box as ISelectionBoxSizeLimit)?.MinSize;
        var width  = size?.Width ?? ((FrameworkElement)_box).MinWidth;
        var height = size?.Height ?? ((FrameworkElement)_box).MinHeight;
        // NaN or values below 1 become 3, so a default MinWidth of 0 gives 3 while 10 stays 10.
        width  = (double.IsNaN(width) || width < 1) ? 3 : width;
        height = (double.IsNaN(height) || height < 1) ? 3 : height;

        return new Size(width, height);
      }
    }

    /// <summary>
    /// 选择的元素列表
    /// </summary>
    public IList<Element> SelectedElements {
      get { return _box.SelectedElements; }
    }

    private void OnLoaded(object sender, RoutedEventArgs e) {
      // Only a single selected element is watched for property changes; larger selections are
      // refreshed through OnSelectionUpdated.
      if (Box.SelectedElements.Count == 1) {
        Box.SelectedElements.First().PropertyChanged += Element_PropertyChanged;
      }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e) {
      if (Box.SelectedElements.Count == 1) {
        Box.SelectedElements.First().PropertyChanged -= Element_PropertyChanged;
      }
    }

    private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Changes raised during a transform are ignored, and NotifyTransformCompleted recomputes
      // both values afterwards.
      if (IsTransforming) {
        return;
      }

      // Matches the element's property names against this class's property names, Bounds and
      // Rotation.
      if (e.PropertyName == BoundsProperty.Name) {
        Bounds = ElementsBounds;
        return;
      }

      if (e.PropertyName == RotationProperty.Name) {
        Rotation = ElementsRotation;
      }
    }

    /// <summary>
    /// 获取可视元素的个数
    /// </summary>
    protected override int VisualChildrenCount {
      get { return _children.Count; }
    }

    /// <summary>
    /// 根据索引获取可视元素
    /// </summary>
    /// <remarks>
    /// 必须实现该方法,否则UIElementCollection存储的Children都会显示在最左上角。
    /// 且不会触发HitTestFilterCallback的回调函数
    /// </remarks>
    protected override Visual GetVisualChild(int index) {
      return _children[index];
    }

    /// <summary>
    /// 获取这个元素的子元素
    /// </summary>
    protected override IEnumerator LogicalChildren {
      get { return _children.GetEnumerator(); }
    }

    /// <summary>
    /// 测量尺寸
    /// </summary>
    /// <param name="availableSize"></param>
    /// <returns></returns>
    protected override Size MeasureOverride(Size availableSize) {
      // Children are measured and arranged at the size of Bounds, whatever size the parent offers.
      var contentSize = Bounds.Size;

      _children.OfType<UIElement>().ForEach(x => x.Measure(contentSize));

      return contentSize;
    }

    /// <summary>
    /// 排列布局
    /// </summary>
    /// <param name="finalSize"></param>
    /// <returns></returns>
    protected override Size ArrangeOverride(Size finalSize) {
      var contentSize = Bounds.Size;

      // Each child is placed at (0, 0), since the transforms already handle position.
      _children.OfType<UIElement>().ForEach(x => x.Arrange(new Rect(contentSize)));

      return contentSize;
    }


    /// <summary>
    /// 获取选中元素的包围盒
    /// </summary>
    internal Rect ElementsBounds {
      get {
        // Starting from Rect.Empty, the first union adopts that rect. (0,0,10,10) and (20,5,10,10)
        // give (0,0,30,15), and no elements give Rect.Empty.
        var bounds = Rect.Empty;

        foreach (var element in Box.SelectedElements) {
          bounds.Union(element.Bounds);
        }

        return bounds;
      }
    }

    /// <summary>
    /// 获取选中元素的旋转角度
    /// </summary>
    internal double ElementsRotation {
      // A plain arithmetic mean: rotations 10 and 30 give 20, and an empty selection throws.
      get { return Box.SelectedElements.Average(element => element.Rotation); }
    }

    public static readonly DependencyProperty BoundsProperty
      = DependencyProperty.Register(nameof(Bounds), typeof(Rect), typeof(SelectionOperator),
                                    new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => {
                                      var self   = (SelectionOperator)o;
                                      var bounds = (Rect)args.NewValue;

                                      // Only the position goes to the transform; the size reaches
                                      // layout through AffectsMeasure.
                                      self._translateTransform.X = bounds.X;
                                      self._translateTransform.Y = bounds.Y;
                                    }));

    /// <summary>
    /// 选中元素的包围盒
    /// </summary>
    public Rect Bounds {
      get { return (Rect)GetValue(BoundsProperty); }
      set { SetValue(BoundsProperty, value); }
    }

    public static readonly DependencyProperty RotationProperty
      = DependencyProperty.Register(nameof(Rotation), typeof(double), typeof(SelectionOperator),
                                    new FrameworkPropertyMetadata(0.0, (o, args) => {
                                      var self  = (SelectionOperator)o;
                                      var angle = (double)args.NewValue;

                                      self._rotateTransform.Angle = angle;
                                    }));

    /// <summary>
    /// 选中元素的旋转角度
    /// </summary>
    public double Rotation {
      get { return (double)GetValue(RotationProperty); }
      set { SetValue(RotationProperty, value); }
    }

    public void OnSelectionUpdated() {
      // Recomputed from the elements, after which the box may refresh itself before listeners hear
      // of the update.
      Bounds   = ElementsBounds;
      Rotation = ElementsRotation;

      (_box as IRefreshSelectionBox)?.OnRefresh();

      SelectionUpdated?.Invoke(this, EventArgs.Empty);
    }

    public bool IsTransforming { get; private set; }

    public void NotifyTransformStarted(TransformRoutedEventArgs args) {
      IsTransforming = true;

      var style = _box as ISelectionTransformStyle;
      // A box without its own transform style is hidden for the whole transform and shown again on
      // completion.
      if (style == null) {
        ((UIElement)_box).Opacity = 0;
      } else {
        style.TransformStarted(args);
      }
    }

    public void NotifyTransformCompleted(TransformRoutedEventArgs args) {
      IsTransforming = false;

      var style = _box as ISelectionTransformStyle;
      if (style == null) {
        ((UIElement)_box).Opacity = 1;
      } else {
        style.TransformCompleted(args);
      }

      //由于可能会Undo，有些位置信息需要在Complete时更新
      OnSelectionUpdated();
    }

    private readonly ISelectionBox _box;

    /// <summary>
    /// 子元素列表
    /// </summary>
    private readonly UIElementCollection _children;

    /// <summary>
    /// 变换组
    /// </summary>
    private readonly TransformGroup _transformGroup = new TransformGroup();
    /// <summary>
    /// 平移变换
    /// </summary>
    private readonly TranslateTransform _translateTransform = new TranslateTransform();
    /// <summary>
    /// 旋转变换
    /// </summary>
    private readonly RotateTransform _rotateTransform = new RotateTransform();
  }
}
