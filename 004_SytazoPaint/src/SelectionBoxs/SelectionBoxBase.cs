/*
 * Base element for selection boxes: it hosts a Grid of handles inside its own visual and logical
 * child collection, sizes itself to the union of the selected elements' bounds, and positions
 * itself only through a render transform. Assigning SelectedElements moves the property-change
 * listener to the new selection, recomputes Bounds and Rotation, and raises
 * SelectedElementChanged. Bounds drives a TranslateTransform and Rotation drives a RotateTransform
 * about the box centre. Between NotifyTransformStarted and NotifyTransformCompleted, element
 * changes are ignored, and the box resynchronises once at completion.
 */
using Sytazo.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Sytazo.Paint.SelectionBoxs
{
  /// <summary>
  /// Makes Children, the inner Grid's collection, the target for content written in markup.
  /// </summary>
  [ContentProperty("Children")]
  public class SelectionBoxBase : FrameworkElement, ISelectionBox, ISelectionOperator, ISlideLayeredOperator
  {
    public SelectionBoxBase()
    {
      Initialize();
    }



    private void SelectionBoxBase_Unloaded(object sender, RoutedEventArgs e)
    {
      // The listener exists only for a single selected element; larger selections resync through
      // the setter, OnSelectionUpdated or layout passes.
      if (Box.SelectedElements.Count == 1)
      {
        Box.SelectedElements.First().PropertyChanged -= Element_PropertyChanged;
      }
    }

    private void SelectionBoxBase_Loaded(object sender, RoutedEventArgs e)
    {
      if (Box.SelectedElements.Count == 1)
      {
        Box.SelectedElements.First().PropertyChanged += Element_PropertyChanged;
      }
    }

    private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Element notifications are skipped while a transform runs; NotifyTransformCompleted
      // resynchronises afterwards.
      if (IsTransforming)
      {
        return;
      };
      // nameof gives "Bounds" and "Rotation", which are matched against the element's notification
      // names; any other property is ignored.
      if (e.PropertyName == nameof(Bounds))
      {
        Bounds = ElementsBounds;
      }
      else if (e.PropertyName == nameof(Rotation))
      {
        Rotation = ElementsRotation;
      }
    }

    internal void InitializeTransformGroup()
    {
      RenderTransformOrigin = new Point(0.5, 0.5);
      // Rotate comes before translate, so the box turns about its own centre and is then moved to
      // Bounds.X and Bounds.Y.
      _transformGroup.Children.Add(_rotateTransform);
      _transformGroup.Children.Add(_translateTransform);
      RenderTransform = _transformGroup;
    }

    public IList<Element> SelectedElements
    {
      get
      {
        return _selectedElements;
      }
      set
      {
        // Calling the handlers directly detaches from the old selection before the field changes
        // and attaches to the new one after; when the box is not loaded, the Loaded event attaches
        // later.
        if (IsLoaded && _selectedElements != null)
        {
          SelectionBoxBase_Unloaded(this, null);
        }
        _selectedElements = value;
        if (IsLoaded && _selectedElements != null)
        {
          SelectionBoxBase_Loaded(this, null);
        }
        // The virtual hook runs before subscribers to SelectedElementChanged are notified.
        OnSelectedElementChanged(this, EventArgs.Empty);
        SelectedElementChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    protected virtual void OnSelectedElementChanged(object sender, EventArgs e)
    {
      // Guards ElementsRotation, whose Average throws on an empty list.
      if (SelectedElements != null && SelectedElements.Any())
      {
        Bounds = ElementsBounds;
        Rotation = ElementsRotation;
      }
    }

    /// <summary>
    /// Exposing _children here is what makes WPF render and hit-test the BoardUnitBox and anything
    /// added through UIElementChildren.
    /// </summary>
    protected override int VisualChildrenCount => _children.Count;

    protected override Visual GetVisualChild(int index)
    {
      return _children[index];
    }

    protected override IEnumerator LogicalChildren => _children.GetEnumerator();

    protected override Size MeasureOverride(Size constraint)
    {
      // Setting Bounds here also moves the translate transform through the Bounds callback. An
      // empty selection yields a zero size, and the children are then not measured.
      Bounds = ElementsBounds;
      if (Bounds.IsEmpty)
      {
        return new Size(0, 0);
      }
      var innerSize = Bounds.Size;
      _children.OfType<UIElement>().ForEach(x => x.Measure(innerSize));
      return innerSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      Bounds = ElementsBounds;
      if (Bounds.IsEmpty)
      {
        return new Size(0, 0);
      }
      var innerSize = Bounds.Size;
      // Every child is placed at the local origin with the full box size; the box's position comes
      // only from its render transform.
      _children.OfType<UIElement>().ForEach(x => x.Arrange(new Rect(innerSize)));
      return innerSize;
    }

    internal Rect ElementsBounds
    {
      get
      {
        // Rect.Empty is the neutral start for Union. Example: (0,0,10,10) and (20,5,10,10) give
        // (0,0,30,15); a null selection returns Rect.Empty.
        var r = Rect.Empty;
        if (Box.SelectedElements == null)
        {
          return r;
        }
        foreach (var x in Box.SelectedElements)
        {
          r.Union(x.Bounds);
        }
        return r;

      }
    }

    internal double ElementsRotation
    {
      get
      {
        // Plain arithmetic mean of the rotations, so 30 and 90 give 60; it throws on an empty
        // selection.
        return SelectedElements.Average(element => element.Rotation);
      }
    }

    #region bounds中心会与translateBounds同步
    // 矩形选择框      
    public Rect Bounds
    {
      get { return (Rect)GetValue(BoundsProperty); }
      set { SetValue(BoundsProperty, value); }
    }
    //选中元素与单选框同步旋转
    public double Rotation
    {
      get { return (double)GetValue(RotationProperty); }
      set { SetValue(RotationProperty, value); }
    }

    public void OnSelectionUpdated()
    {
      Bounds = ElementsBounds;
      Rotation = ElementsRotation;
      SelectionUpdated?.Invoke(this, EventArgs.Empty);
    }

    public void NotifyTransformStarted(TransformRoutedEventArgs args)
    {
      // Set first, so element notifications raised during the transform are skipped.
      IsTransforming = true;
      ISelectionTransformStyle style = Box as ISelectionTransformStyle;
      if (style == null)
      {
        ((UIElement)Box).Opacity = 0;
        return;
      }
      style.TransformStarted(args);
    }

    public void NotifyTransformCompleted(TransformRoutedEventArgs args)
    {
      IsTransforming = false;
      ISelectionTransformStyle style = Box as ISelectionTransformStyle;
      if (style == null)
      {
        ((UIElement)Box).Opacity = 1;
      }
      else
      {
        style.TransformCompleted(args);
      }
      // Reloads Bounds and Rotation from the elements, then raises SelectionUpdated.
      OnSelectionUpdated();
    }
    #endregion

    public bool IsTransforming { get; private set; }

    /// <summary>
    /// Always this instance, so the casts to ISelectionTransformStyle and UIElement test this box's
    /// own type.
    /// </summary>
    public ISelectionBox Box => this;
    #region attachment
    public UIElement Attachment
    {
      get { return (UIElement)GetValue(AttachmentProperty); }
      set { SetValue(AttachmentProperty, value); }
    }

    /// <summary>
    /// Keeps at most one attachment in the Grid: the previous one is removed before the new one is
    /// added.
    /// </summary>
    private static void OnAttachmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var box = (SelectionBoxBase)d;
      var oldValue = (UIElement)e.OldValue;
      var newValue = (UIElement)e.NewValue;
      if (oldValue != null)
      {
        box.Children.Remove(oldValue);
      }
      if (newValue != null)
      {
        box.Children.Add(newValue);
      }
    }
    #endregion

    #region SelectionUpdated
    public event EventHandler<EventArgs> SelectionUpdated;
    #endregion

    #region SelectedElementChanged
    public event EventHandler<EventArgs> SelectedElementChanged;
    #endregion
    #region dp
    public static readonly DependencyProperty BoundsProperty = DependencyProperty.Register(nameof(Bounds), typeof(Rect), typeof(SelectionBoxBase), new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
      (o, args) =>
      {
        var box = (SelectionBoxBase)o;
        var newValue = (Rect)args.NewValue;
        // Only the position is used here; the size reaches layout through AffectsMeasure and
        // MeasureOverride.
        box._translateTransform.X = newValue.X;
        box._translateTransform.Y = newValue.Y;
      }));

    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(double), typeof(SelectionBoxBase),
      new FrameworkPropertyMetadata(0.0, (o, args) =>
      {
        var box = (SelectionBoxBase)o;
        var newValue = (double)args.NewValue;
        box._rotateTransform.Angle = newValue;
      }));

    public static readonly DependencyProperty AttachmentProperty = DependencyProperty.Register(nameof(Attachment), typeof(UIElement), typeof(SelectionBoxBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnAttachmentChanged));
    #endregion 

    public UIElementCollection Children => _mainPanel.Children;

    public UIElementCollection UIElementChildren => _children;

    private UIElementCollection _children;
    private Grid _mainPanel;
    private IList<Element> _selectedElements;
    private readonly TransformGroup _transformGroup = new TransformGroup();
    private readonly TranslateTransform _translateTransform = new TranslateTransform();
    private readonly RotateTransform _rotateTransform = new RotateTransform();

    private void Initialize()
    {
      _mainPanel = new Grid();
      BoardUnitBox boxUnit = new BoardUnitBox();        
      boxUnit.Child = _mainPanel;
      // This element is both visual and logical parent, so added children join both of its trees.
      _children = new UIElementCollection(this, this);
      _children.Add(boxUnit);

      // Top-left alignment keeps layout from offsetting the box, so the translate transform alone
      // positions it.
      HorizontalAlignment = HorizontalAlignment.Left;
      VerticalAlignment = VerticalAlignment.Top;
      InitializeTransformGroup();
      // 选中元素属性发生变换时，需要同步所有选择框的属性
      Loaded += SelectionBoxBase_Loaded;
      Unloaded += SelectionBoxBase_Unloaded;
    }



  }
}
