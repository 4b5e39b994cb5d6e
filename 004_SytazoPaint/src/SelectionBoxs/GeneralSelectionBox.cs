/*
 * Builds the handles of a selection box: a frame outline, four corner scale handles, a rotate
 * handle with its connecting line, and, created only on demand, four edge-centre scale handles and
 * a rotate-origin handle. On each selection change, the permitted transforms of the selected
 * elements set the Can flags, and SetAllCornerVisible then shows, hides or lazily creates handles
 * from those flags; the Loaded handler repeats that pass. An attached scale property is bound
 * one-way to the ContentScale of the nearest Board ancestor. That scale, multiplied by the box's
 * actual size, decides whether the edge-centre handles are large enough on screen to show.
 */
using Sytazo.Core.WPF;
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.SelectionBoxs
{
  /// <summary>
  /// Handles go into Children, the Grid inside the base class, so their alignments put them on the
  /// edges and corners of the Bounds-sized area; the rotate-origin handle goes into
  /// UIElementChildren instead.
  /// </summary>
  public class GeneralSelectionBox : SelectionBoxBase
  {
    private SelectionBoxCorner _cornerTopCenter;
    private SelectionBoxCorner _cornerBottomCenter;
    private SelectionBoxCorner _cornerLeftCenter;
    private SelectionBoxCorner _cornerRightCenter;
    private SelectionBoxCorner _cornerTopLeft;
    private SelectionBoxCorner _cornerTopRight;
    private SelectionBoxCorner _cornerBottomLeft;
    private SelectionBoxCorner _cornerBottomRight;
    private SelectionBoxCorner _cornerRotate;
    private SelectionBoxCorner _cornerOrigin;//改变图形旋转原点的角落
    private Rectangle _frameLine;
    /// <summary>
    /// Short vertical line joining the top edge to the rotate handle; it is shown and hidden
    /// together with that handle.
    /// </summary>
    private Rectangle _cornerRotationLine;
    /// <summary>
    /// Minimum extent, after multiplying by the board scale, that a side must exceed before its
    /// edge-centre handles are shown.
    /// </summary>
    private const double CORNER_VISBLE_SIZE = 30;
    /// <summary>
    /// Overwritten from the first selected element on every selection change, so a value set
    /// directly lasts only until the next change.
    /// </summary>
    public bool CanChangeOrigin = false;//代表选框是否显示原点角落
    /// <summary>
    /// Becomes true once AddCenterCorners has run; after that the edge-centre handles are only
    /// shown or hidden, never added again.
    /// </summary>
    private bool IsCenterCornerLoaded { get; set; }
    /// <summary>
    /// The default of 1.0 stays in effect when the binding finds no Board ancestor. On each change
    /// the callback first re-checks edge-centre visibility with the new scale, then forwards the
    /// change through ContentScaleChanged.
    /// </summary>
    public static readonly DependencyProperty BoardContentScaleProperty =
      DependencyProperty.RegisterAttached("BoardContentScale", typeof(double), typeof(GeneralSelectionBox), new PropertyMetadata(1.0d,
        (sender, e) =>
        {
          (sender as GeneralSelectionBox).SetCenterCornerVisible((double)e.NewValue);
          (sender as GeneralSelectionBox).ContentScaleChanged?.Invoke(sender, e);
        }));

    internal event EventHandler<DependencyPropertyChangedEventArgs> ContentScaleChanged;

    public GeneralSelectionBox()
    {
      InitializeComponent();
    }

    /// <summary>
    /// While CanCenterScale is still false, the binding callback returns early, so binding before
    /// any selection exists touches no missing handles.
    /// </summary>
    private void InitializeComponent()
    {
      Loaded += GeneralSelectionBox_Loaded;
      Unloaded += GeneralSelectionBox_Unloaded;
      AddDefaultCorners();
      BindBoardContentScaleProperty();
    }

    private void GeneralSelectionBox_Unloaded(object sender, RoutedEventArgs e)
    {
      // Paired with the subscription in the Loaded handler, so the size handler runs only while
      // the box is in the tree and is never attached twice after a reload.
      SizeChanged -= GeneralSelectionBox_SizeChanged;
    }
    /// <summary>
    /// box加载显示
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void GeneralSelectionBox_Loaded(object sender, RoutedEventArgs e)
    {
      SizeChanged += GeneralSelectionBox_SizeChanged;
      // Re-applies the flags from the last selection change, which also builds the edge-centre
      // handles if they are allowed but not yet created.
      SetAllCornerVisible();
      SetCenterCornerVisible();//初始化为100%缩放时，默认显示中心角落
    }

    private void BindBoardContentScaleProperty()
    {
      // The path is the registered name of Board.ContentScaleProperty, resolved on the nearest
      // Board ancestor; OneWay means the box only reads the scale.
      var binding = new Binding(Board.ContentScaleProperty.Name)
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Board) },
        Mode = BindingMode.OneWay,
      };
      BindingOperations.SetBinding(this, BoardContentScaleProperty, binding);
    }

    private void AddDefaultCorners()
    {
      // Creation order is also Children order, and later children draw on top, so the frame line
      // lies above the rotate parts and the corner handles lie above the frame.
      _cornerRotationLine = GetRotationLine();
      _cornerRotate = GetRotateCorner();
      _frameLine = GetFrameLine();
      _cornerTopLeft = CreateCorner(TransformBehavior.ScaleTopLeft);
      _cornerTopRight = CreateCorner(TransformBehavior.ScaleTopRight);
      _cornerBottomLeft = CreateCorner(TransformBehavior.ScaleBottomLeft);
      _cornerBottomRight = CreateCorner(TransformBehavior.ScaleBottomRight);
      Children.Add(_cornerRotationLine);
      Children.Add(_cornerRotate);
      Children.Add(_frameLine);
      Children.Add(_cornerTopLeft);
      Children.Add(_cornerTopRight);
      Children.Add(_cornerBottomLeft);
      Children.Add(_cornerBottomRight);
    }

    private void AddCenterCorners()
    {
      // Runs at most once, guarded by IsCenterCornerLoaded; the new handles keep their default
      // Visible state until the next visibility pass.
      _cornerBottomCenter = CreateCorner(TransformBehavior.ScaleBottomCenter);
      _cornerLeftCenter = CreateCorner(TransformBehavior.ScaleLeftCenter);
      _cornerRightCenter = CreateCorner(TransformBehavior.ScaleRightCenter);
      _cornerTopCenter = CreateCorner(TransformBehavior.ScaleTopCenter);
      Children.Add(_cornerBottomCenter);
      Children.Add(_cornerLeftCenter);
      Children.Add(_cornerRightCenter);
      Children.Add(_cornerTopCenter);
    }

    private void GeneralSelectionBox_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // A resize keeps the current board scale, read back from the bound property, so only the
      // size side of the product changes.
      SetCenterCornerVisible((double)GetValue(BoardContentScaleProperty));
    }
    /// <summary>
    /// 当图像尺寸小于阈值，直接隐藏中心角落,否则再当画布缩放不同比例的图形时，更新选框角落显示的大小
    /// </summary>
    /// <param name="scale"></param>
    private void SetCenterCornerVisible(double scale = 1)
    {
      // Returns before touching the edge-centre fields when centre scaling is off; those fields
      // stay null until AddCenterCorners has run.
      if (!CanCenterScale)
      {
        return;
      }
      var w = (this.ActualWidth);
      var h = (this.ActualHeight);
      // Width drives the top and bottom handles, height the left and right ones. Example:
      // ActualWidth 20 at scale 2 gives 40 > 30, so top and bottom show; ActualHeight 12 at scale
      // 2 gives 24, so left and right are hidden.
      var scaleW = w * scale;
      h = h * scale;
      if (scaleW > CORNER_VISBLE_SIZE)
      {
        _cornerTopCenter.Visibility = Visibility.Visible;
        _cornerBottomCenter.Visibility = Visibility.Visible;
      }
      else
      {
        // Hidden, unlike Collapsed, keeps the handles' layout slot in the Grid.
        _cornerTopCenter.Visibility = Visibility.Hidden;
        _cornerBottomCenter.Visibility = Visibility.Hidden;
      }

      if (h > CORNER_VISBLE_SIZE)
      {
        _cornerLeftCenter.Visibility = Visibility.Visible;
        _cornerRightCenter.Visibility = Visibility.Visible;
      }
      else
      {
        _cornerLeftCenter.Visibility = Visibility.Hidden;
        _cornerRightCenter.Visibility = Visibility.Hidden;
      }
    }

    private SelectionBoxCorner GetRotateCorner()
    {
      var corner = CreateCorner(TransformBehavior.Rotate);
      corner.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7F6DBA44"));
      corner.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6DBA44"));
      // Replaces the top margin of -16 set in CreateCorner; -23 lifts the handle above the 12-unit
      // rotation line, and the side margins match that line's.
      corner.Margin = new Thickness(-7.5, -23, -7.5, 0);
      corner.Cursor = CursorCreator.Create(CursorStyle.Rotate);
      corner.BorderBrush = Brushes.Transparent;
      corner.BorderThickness = new Thickness(0);
      return corner;
    }

    private SelectionBoxCorner GetRotateOriginCorner()
    {
      // Transparent fill and stroke leave the RotateOrigin brush, set as Background, as the only
      // visible part.
      var corner = CreateCorner(TransformBehavior.ChangeRotateOrigin);
      corner.Fill = Brushes.Transparent;
      corner.Stroke = Brushes.Transparent;
      corner.Background = BrushCreator.Create(BrushStyle.RotateOrigin);
      return corner;
    }

    private Rectangle GetRotationLine()
    {
      // A height of 12 with a top margin of -12 puts the line exactly in the gap above the box's
      // top edge, centred horizontally.
      return new Rectangle()
      {
        Height = 12,
        Width = 1,
        Margin = new Thickness(-7.5, -12, -7.5, 0),
        HorizontalAlignment = HorizontalAlignment.Center,
        VerticalAlignment = VerticalAlignment.Top,
        Fill = BrushCreator.Create(BrushStyle.Accent),
        SnapsToDevicePixels = true
      };
    }

    private Rectangle GetFrameLine()
    {
      // With no alignment set, the rectangle stretches over the whole Grid and so outlines the
      // selection bounds.
      return new Rectangle()
      {
        StrokeThickness = 1,
        Stroke = BrushCreator.Create(BrushStyle.Accent),
        SnapsToDevicePixels = true,
        IsHitTestVisible = false,//禁止这条线mouseDown
        Margin = new Thickness(-0.5)//为了适配只有一个点时无法正确渲染
      };
    }

    /// <summary>
    /// 创建一个角落
    /// </summary>
    /// <param name="behavior"></param>
    /// <returns></returns>
    private SelectionBoxCorner CreateCorner(TransformBehavior behavior)
    {
      SelectionBoxCorner Corner = new SelectionBoxCorner();
      switch (behavior)
      {
        case TransformBehavior.ScaleLeftCenter:
          Corner.HorizontalAlignment = HorizontalAlignment.Left;
          Corner.VerticalAlignment = VerticalAlignment.Center;
          // Cursor angles run clockwise from top centre in 45-degree steps: top 0, top right 45,
          // right 90, on round to top left 315.
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(270));
          break;
        case TransformBehavior.ScaleTopLeft:
          Corner.HorizontalAlignment = HorizontalAlignment.Left;
          Corner.VerticalAlignment = VerticalAlignment.Top;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(315));
          break;
        case TransformBehavior.ScaleTopCenter:
          Corner.HorizontalAlignment = HorizontalAlignment.Center;
          Corner.VerticalAlignment = VerticalAlignment.Top;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(0));
          break;
        case TransformBehavior.ScaleTopRight:
          Corner.HorizontalAlignment = HorizontalAlignment.Right;
          Corner.VerticalAlignment = VerticalAlignment.Top;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(45));
          break;
        case TransformBehavior.ScaleRightCenter:
          Corner.HorizontalAlignment = HorizontalAlignment.Right;
          Corner.VerticalAlignment = VerticalAlignment.Center;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(90));
          break;
        case TransformBehavior.ScaleBottomRight:
          Corner.HorizontalAlignment = HorizontalAlignment.Right;
          Corner.VerticalAlignment = VerticalAlignment.Bottom;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(135));
          break;
        case TransformBehavior.ScaleBottomCenter:
          Corner.HorizontalAlignment = HorizontalAlignment.Center;
          Corner.VerticalAlignment = VerticalAlignment.Bottom;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(180));
          break;
        case TransformBehavior.ScaleBottomLeft:
          Corner.HorizontalAlignment = HorizontalAlignment.Left;
          Corner.VerticalAlignment = VerticalAlignment.Bottom;
          ScaleCornerRotationCursorSensor.SetAngle(Corner, new ScaleCornerRotationCursorSensor(225));
          break;
        case TransformBehavior.Rotate:
          Corner.HorizontalAlignment = HorizontalAlignment.Center;
          Corner.VerticalAlignment = VerticalAlignment.Top;
          // GetRotateCorner is the only caller passing Rotate, and it overrides this margin.
          Corner.Margin = new Thickness(0, -16, 0, 0);
          break;
        case TransformBehavior.ChangeRotateOrigin:
          Corner.HorizontalAlignment = HorizontalAlignment.Left;
          Corner.VerticalAlignment = VerticalAlignment.Top;
          Corner.RenderTransformOrigin = new Point(0.5, 0.5);
          break;
        default:
          break;
      }

      // Every handle, including one from the default case, is tagged with its behavior through
      // SelectionBoxBehavior.
      SelectionBoxBehavior.SetBehavior(Corner, behavior);
      return Corner;
    }



    /// <summary>
    /// Set only by SetCornerState; all four stay false until a non-empty selection arrives.
    /// </summary>
    public bool CanRotate { get; private set; }

    public bool CanCenterScale { get; private set; }

    public bool CanTranslate { get; private set; }

    public bool CanScale { get; private set; }

    /// <summary>
    /// A null or empty list returns early and leaves the previous flags unchanged.
    /// </summary>
    private void SetCornerState(IList<Element> elements)
    {
      if (elements == null || elements.Count <= 0)
      {
        return;
      }
      // Example: a selection allowing CornerScale, CenterScale and FixedRatioFlag gets CanScale
      // true but CanCenterScale false, so only the corner handles appear.
      PermittedTransforms transforms = elements.GetPermittedTransform();
      CanScale = transforms.HasFlag(PermittedTransforms.CornerScale);
      CanCenterScale = transforms.HasFlag(PermittedTransforms.CenterScale)
        && !transforms.HasFlag(PermittedTransforms.FixedRatioFlag); //在隐藏角落时不再考虑中间角落相关
      CanRotate = transforms.HasFlag(PermittedTransforms.Rotate);
      CanTranslate = transforms.HasFlag(PermittedTransforms.Translate);
    }

    /// <summary>
    /// 在box加载时完成
    /// </summary>
    private void SetAllCornerVisible()
    {
      //根据图形属性设置是否出现原点
      if (CanChangeOrigin && _cornerOrigin == null)
      {
        // Created lazily on the first selection that shows a rotate origin; after that it is only
        // toggled between Visible and Hidden.
        _cornerOrigin = GetRotateOriginCorner();
        // The base arranges this collection over the same Bounds-sized rectangle, so the handle's
        // Left/Top alignment places it at the box's top-left corner.
        UIElementChildren.Add(_cornerOrigin);
      }
      else if (CanChangeOrigin)
      {
        _cornerOrigin.Visibility = Visibility.Visible;
      }
      else if (_cornerOrigin != null)
      {
        _cornerOrigin.Visibility = Visibility.Hidden;
      }

      if (CanCenterScale)
      {
        if (IsCenterCornerLoaded)
        {
          // Makes all four Visible without the size check; SetCenterCornerVisible(double) may
          // narrow this on the next scale or size change.
          SetCenterCornerVisible(Visibility.Visible);
        }
        else
        {
          AddCenterCorners();
          IsCenterCornerLoaded = true;
        }
      }
      else if (IsCenterCornerLoaded)
      {
        SetCenterCornerVisible(Visibility.Hidden);
      }

      if (CanRotate)
      {
        SetRotateCornerVisible(Visibility.Visible);
      }
      else
      {
        SetRotateCornerVisible(Visibility.Collapsed);
      }

      if (CanScale)
      {
        SetScaleCornerVisible(Visibility.Visible);
      }
      else
      {
        SetScaleCornerVisible(Visibility.Collapsed);
      }

    }

    private void SetRotateCornerVisible(Visibility visible)
    {
      _cornerRotate.Visibility = visible;
      _cornerRotationLine.Visibility = visible;
    }

    private void SetCenterCornerVisible(Visibility visible)
    {
      _cornerLeftCenter.Visibility = visible;
      _cornerRightCenter.Visibility = visible;
      _cornerTopCenter.Visibility = visible;
      _cornerBottomCenter.Visibility = visible;
    }

    private void SetScaleCornerVisible(Visibility visible)
    {
      _cornerTopLeft.Visibility = visible;
      _cornerTopRight.Visibility = visible;
      _cornerBottomRight.Visibility = visible;
      _cornerBottomLeft.Visibility = visible;
    }

    /// <summary>
    /// 当选中对象改变时，会触发这个事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected override void OnSelectedElementChanged(object sender, EventArgs e)
    {
      base.OnSelectedElementChanged(sender, e);
      // Needs a non-empty selection, because First() throws on an empty list; only the first
      // element decides whether the origin handle appears. Flags are set before
      // SetAllCornerVisible reads them.
      CanChangeOrigin = (SelectedElements.First()).ShowRotateOrigin;
      SetCornerState(SelectedElements);
      SetAllCornerVisible();
    }

    public void SetFrameLineDotted(bool isDotted)
    {
      if (isDotted)
      {
        // Dash values are multiples of the stroke thickness: at thickness 1 this gives 4 units
        // drawn and 4 units of gap. Null restores a solid line.
        _frameLine.StrokeDashArray = new DoubleCollection { 4, 4 };
      }
      else
      {
        _frameLine.StrokeDashArray = null;
      }
    }
  }
}
