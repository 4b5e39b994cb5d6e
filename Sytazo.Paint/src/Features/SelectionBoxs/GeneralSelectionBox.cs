/*
 * Draws the transform handles around a selection: a frame, four corner scale handles, a rotate
 * handle with its line, four edge scale handles and a rotation-origin handle, the last two groups
 * created only when first needed. When the selection changes, Update reads the permitted
 * transforms of the selected elements into the Can* flags and shows or collapses each handle group
 * by them. The overload taking TransformParams lets a caller override those flags. Edge handles
 * are also hidden when a side of the box, multiplied by the ancestor Board's content scale, is too
 * short to fit them. Mouse presses on any handle are forwarded through InnerControlMouseDown, and
 * key events go to selected elements implementing ISelectionKeyboardSensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Linq;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.SelectionBoxs;
using Sytazo.Windows.Mathematics;
using Board = Sytazo.Paint.Framework.Board;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    ///     通用框选控件，支持旋转、4 个角的缩放、4 个边的缩放
    /// </summary>
    public class GeneralSelectionBox : SelectionBoxBase
    {
        // 四个边的中心角（即在四个边的中间），分别是上侧，下侧，左侧，右侧的缩放角
        private SelectionBoxCorner _centerTopCorner;

        private SelectionBoxCorner _centerBottomCorner;

        private SelectionBoxCorner _centerLeftCorner;

        private SelectionBoxCorner _centerRightCorner;

        // 四个顶角的缩放角及旋转角
        private SelectionBoxCorner _scaleTopRightCorner;

        private SelectionBoxCorner _scaleBottomRightCorner;

        private SelectionBoxCorner _scaleBottomLeftCorner;

        private SelectionBoxCorner _scaleTopLeftCorner;

        /// <summary>
        /// Taken from GeneralCornerProvider and shown or collapsed together with _rotationLine.
        /// </summary>
        private SelectionBoxCorner _rotateCorner;

        /// <summary>
        /// Stays null until a selection reports a visible rotation center; after that it is kept
        /// and only toggled.
        /// </summary>
        private SelectionBoxCorner _rotateOriginCorner;

        // 实线框的 Rectangle
        private Rectangle _frameLine;
        private Rectangle _rotationLine;

        /// <summary>
        /// A side of the box, in scaled pixels, must be longer than this before the edge handles on
        /// it are shown; for example a 20-pixel-wide box at scale 2 measures 40 and gets its top
        /// and bottom handles.
        /// </summary>
        private const double CornerWidthAndLength = 30d;

        /// <summary>
        /// Raised from the property callback after the edge handles are refreshed, with the same
        /// sender and arguments.
        /// </summary>
        internal event EventHandler<DependencyPropertyChangedEventArgs> ContentScaleChanged;

        /// <summary>
        /// Default 1.0 applies until the OneWay binding to an ancestor Board supplies a value, so a
        /// zoom change on the Board re-checks which edge handles fit.
        /// </summary>
        public static readonly DependencyProperty BoardContentScaleProperty = DependencyProperty.RegisterAttached(
            "BoardContentScale", typeof(double), typeof(GeneralSelectionBox), new PropertyMetadata(1.0,
                (sender, e) =>
                {
                    // An attached property can be set on any DependencyObject; the pattern check
                    // ignores owners that are not this box.
                    if (!(sender is GeneralSelectionBox control)) return;
                    // The new value is passed in directly rather than read back from the property.
                    control.SetCenterCornerVisible((double)e.NewValue);
                    control.ContentScaleChanged?.Invoke(sender, e);
                }));

        public GeneralSelectionBox()
        {
            InitializeComponent();
        }

        public event EventHandler<MouseButtonEventArgs> InnerControlMouseDown;

        // 是否已加载中心缩放角
        private bool IsCenterCornerLoaded { get; set; }

        #region 初始化相关

        /// <summary>
        /// Runs from the constructor, so the default handles exist from construction, but mouse
        /// forwarding is only connected in Loaded.
        /// </summary>
        private void InitializeComponent()
        {
            Loaded += GeneralSelectionBox_Loaded;
            Unloaded += GeneralSelectionBox_Unloaded;
            // The box takes keyboard focus when pressed; its keys go on to the selected elements.
            PreviewKeyDown += (_, e) => SelectedElements.OfType<ISelectionKeyboardSensitive>().ForEach(x => x.OnPreviewKeyPress(e));
            KeyDown += (_, e) => SelectedElements.OfType<ISelectionKeyboardSensitive>().ForEach(x => x.OnKeyPress(e));
            PreviewKeyUp += (_, e) => SelectedElements.OfType<ISelectionKeyboardSensitive>().ForEach(x => x.OnPreviewKeyRelease(e));
            KeyUp += (_, e) => SelectedElements.OfType<ISelectionKeyboardSensitive>().ForEach(x => x.OnKeyRelease(e));
            AddDefaultCorners();
            BindBoardContentScaleProperty();
        }

        /// <summary>
        /// Re-run on every Loaded; the null check in the single-element overload skips edge and
        /// origin handles that are not created yet.
        /// </summary>
        private void RegisterEvents()
        {
            RegisterEvents(_centerTopCorner);
            RegisterEvents(_centerBottomCorner);
            RegisterEvents(_centerLeftCorner);
            RegisterEvents(_centerRightCorner);
            RegisterEvents(_scaleTopRightCorner);
            RegisterEvents(_scaleBottomRightCorner);
            RegisterEvents(_scaleBottomLeftCorner);
            RegisterEvents(_scaleTopLeftCorner);
            RegisterEvents(_rotateCorner);
            RegisterEvents(_rotateOriginCorner);
            RegisterEvents(_frameLine);
            RegisterEvents(_rotationLine);
        }

        private void UnregisterEvents()
        {
            UnregisterEvents(_centerTopCorner);
            UnregisterEvents(_centerBottomCorner);
            UnregisterEvents(_centerLeftCorner);
            UnregisterEvents(_centerRightCorner);
            UnregisterEvents(_scaleTopRightCorner);
            UnregisterEvents(_scaleBottomRightCorner);
            UnregisterEvents(_scaleBottomLeftCorner);
            UnregisterEvents(_scaleTopLeftCorner);
            UnregisterEvents(_rotateCorner);
            UnregisterEvents(_rotateOriginCorner);
            UnregisterEvents(_frameLine);
            UnregisterEvents(_rotationLine);
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription even when AddCenterCorners or an
        /// earlier Loaded already registered the element.
        /// </summary>
        private void RegisterEvents(UIElement element)
        {
            if (element == null) return;
            element.MouseDown -= InnerControl_MouseDown;
            element.MouseDown += InnerControl_MouseDown;
        }

        private void UnregisterEvents(UIElement element)
        {
            if (element == null) return;
            element.MouseDown -= InnerControl_MouseDown;
        }

        /// <summary>
        /// The sender is the pressed handle or line, not the box itself.
        /// </summary>
        private void InnerControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InnerControlMouseDown?.Invoke(sender, e);
        }

        #endregion

        /// <summary>
        /// On a null or empty selection nothing changes and the handles keep their last state;
        /// flags are computed before any visibility is set.
        /// </summary>
        public void Update()
        {
            if (SelectedElements == null || SelectedElements.Count <= 0) return;
            SetCornerState(SelectedElements);
            SetAllCornerVisible();
            OnSelectionUpdated();
        }

        /// <summary>
        /// Each null field in transformParams falls back to the flag computed from the elements.
        /// Unlike Update(), this path never creates the edge or origin handles and leaves the
        /// origin handle untouched.
        /// </summary>
        public void Update(TransformParams transformParams, SimpleScaleMode mode = SimpleScaleMode.All)
        {
            if (SelectedElements == null || SelectedElements.Count <= 0) return;
            SetCornerState(SelectedElements);

            if (transformParams.CanRotate == null)
            {
                SetRotateCornerVisible(ToVisibility(CanRotate));
            }
            else
            {
                SetRotateCornerVisible(ToVisibility(transformParams.CanRotate.Value));
            }

            // With no override, left and right follow the horizontal flag and top and bottom the
            // vertical flag, as in SetAllCornerVisible.
            if (transformParams.CanScale == null)
            {
                SetScaleCornerVisible(ToVisibility(CanScale));
                SetCenterCornerVisible(ToVisibility(CanHorizontalCenterScale), ToVisibility(CanVerticalCenterScale),
                    ToVisibility(CanHorizontalCenterScale), ToVisibility(CanVerticalCenterScale));
            }
            else
            {
                // The mode decides which group follows CanScale: with CanScale true, Geometric
                // shows the corner handles and collapses the edges, Unilateral the reverse; a mode
                // outside these three changes neither group.
                switch (mode)
                {
                    case SimpleScaleMode.All:
                        SetScaleCornerVisible(ToVisibility(transformParams.CanScale.Value));
                        // The edge handles may not exist yet; they are only created once
                        // SetCornerState allows center scaling.
                        SetCenterCornerVisible(ToVisibility(transformParams.CanScale.Value));
                        break;
                    case SimpleScaleMode.Geometric:
                        SetScaleCornerVisible(ToVisibility(transformParams.CanScale.Value));
                        SetCenterCornerVisible(ToVisibility(!transformParams.CanScale.Value));
                        break;
                    case SimpleScaleMode.Unilateral:
                        SetScaleCornerVisible(ToVisibility(!transformParams.CanScale.Value));
                        SetCenterCornerVisible(ToVisibility(transformParams.CanScale.Value));
                        break;
                }
            }

            // A null override leaves the frame's current visibility and dash style as they were.
            if (transformParams.CanDisplayFrameLine != null)
            {
                SetFrameLineVisible(transformParams.CanDisplayFrameLine.Value);
            }
            if (transformParams.IsFrameLineDotted != null)
            {
                SetFrameLineDotted(transformParams.IsFrameLineDotted.Value);
            }

            OnSelectionUpdated();
        }

        /// <summary>
        /// Collapsed, not Hidden, so a hidden handle takes no layout space and receives no mouse
        /// input.
        /// </summary>
        private static Visibility ToVisibility(bool isEnabled)
        {
            return isEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 事件处理

        /// <summary>
        /// Undoes Loaded, so handles stop forwarding presses and size changes are ignored while the
        /// box is out of the tree.
        /// </summary>
        private void GeneralSelectionBox_Unloaded(object sender, RoutedEventArgs e)
        {
            SizeChanged -= GeneralSelectionBox_SizeChanged;
            UnregisterEvents();
        }

        /// <summary>
        /// The final call applies the size check to the size the box has when loaded.
        /// </summary>
        private void GeneralSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            SizeChanged += GeneralSelectionBox_SizeChanged;
            RegisterEvents();
            SetCenterCornerVisible();
        }

        /// <summary>
        /// Looks up the nearest ancestor of type Board and binds its content scale by the
        /// registered property name; with no such ancestor the default of 1.0 remains.
        /// </summary>
        private void BindBoardContentScaleProperty()
        {
            Binding binding = new Binding(Board.ContentScaleProperty.Name)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(Board)
                },
                Mode = BindingMode.OneWay
            };
            BindingOperations.SetBinding(this, BoardContentScaleProperty, binding);
        }

        #endregion

        #region 四角及边框线初始化相关

        private void AddDefaultCorners()
        {
            _rotationLine = GeneralCornerProvider.GetRotationLine();
            _rotateCorner = GeneralCornerProvider.GetRotateCorner();
            _frameLine = GetFrameLine();
            _scaleTopLeftCorner = CreateCorner(TransformBehavior.ScaleTopLeft);
            _scaleTopRightCorner = CreateCorner(TransformBehavior.ScaleTopRight);
            _scaleBottomLeftCorner = CreateCorner(TransformBehavior.ScaleBottomLeft);
            _scaleBottomRightCorner = CreateCorner(TransformBehavior.ScaleBottomRight);
            Children.Add(_rotationLine);
            Children.Add(_rotateCorner);
            Children.Add(_frameLine);
            Children.Add(_scaleTopLeftCorner);
            Children.Add(_scaleTopRightCorner);
            Children.Add(_scaleBottomLeftCorner);
            Children.Add(_scaleBottomRightCorner);
        }

        /// <summary>
        /// Called once, from SetAllCornerVisible; the handles are registered here because Loaded
        /// may already have run while these fields were still null.
        /// </summary>
        private void AddCenterCorners()
        {
            _centerBottomCorner = CreateCorner(TransformBehavior.ScaleBottomCenter);
            _centerLeftCorner = CreateCorner(TransformBehavior.ScaleLeftCenter);
            _centerRightCorner = CreateCorner(TransformBehavior.ScaleRightCenter);
            _centerTopCorner = CreateCorner(TransformBehavior.ScaleTopCenter);
            Children.Add(_centerBottomCorner);
            Children.Add(_centerLeftCorner);
            Children.Add(_centerRightCorner);
            Children.Add(_centerTopCorner);
            RegisterEvents(_centerBottomCorner);
            RegisterEvents(_centerLeftCorner);
            RegisterEvents(_centerRightCorner);
            RegisterEvents(_centerTopCorner);
        }

        private void GeneralSelectionBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetCenterCornerVisible();
        }

        /// <summary>
        /// Expects the edge handles to exist whenever either center-scale flag is set;
        /// SetAllCornerVisible creates them before calling this.
        /// </summary>
        private void SetCenterCornerVisible(double? scale = null)
        {
            if (!CanHorizontalCenterScale && !CanVerticalCenterScale)
                return;

            double width = ActualWidth;
            double height = ActualHeight;

            // Before the first layout the size is zero, so visibility is left unchanged rather
            // than everything collapsed.
            if (Nearly.Equals(width, 0, 1e-05) || Nearly.Equals(height, 0, 1e-05))
                return;

            double contentScale = scale ?? (double)GetValue(BoardContentScaleProperty);

            if (contentScale <= 0)
                return;

            width *= contentScale;
            height *= contentScale;

            // Top and bottom handles sit on the horizontal sides, so their check uses the width:
            // width 50 at scale 0.5 gives 25, not over 30, so they collapse.
            var radicalResolve = CanVerticalCenterScale && width > CornerWidthAndLength
                ? Visibility.Visible
                : Visibility.Collapsed;
            _centerTopCorner.Visibility = radicalResolve;
            _centerBottomCorner.Visibility = radicalResolve;

            // Left and right handles use the height in the same way: height 40 at scale 1 gives
            // 40, so they show if horizontal center scaling is allowed.
            var radicalResolve1 = CanHorizontalCenterScale && height > CornerWidthAndLength
                ? Visibility.Visible
                : Visibility.Collapsed;
            _centerLeftCorner.Visibility = radicalResolve1;
            _centerRightCorner.Visibility = radicalResolve1;
        }

        /// <summary>
        /// A negative margin of 0.5 enlarges the rectangle by half a pixel on every side, matching
        /// half the 1-pixel stroke.
        /// </summary>
        private Rectangle GetFrameLine()
        {
            var line = new Rectangle
            {
                StrokeThickness = 1,
                Stroke = BrushStyleCreator.GetOrCreate(BrushStyle.Accent),
                SnapsToDevicePixels = true,
                Margin = new Thickness(-0.5)
            };
            return line;
        }

        /// <summary>
        /// Each handle is placed by its alignment inside the box; the cursor angles run clockwise
        /// from 0 at the top in 45-degree steps, top-right 45 through top-left 315. A behavior with
        /// no case keeps default alignment and no angle.
        /// </summary>
        private SelectionBoxCorner CreateCorner(TransformBehavior behavior)
        {
            SelectionBoxCorner corner = new SelectionBoxCorner();
            switch (behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    corner.HorizontalAlignment = HorizontalAlignment.Left;
                    corner.VerticalAlignment = VerticalAlignment.Center;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(270));
                    break;
                case TransformBehavior.ScaleTopLeft:
                    corner.HorizontalAlignment = HorizontalAlignment.Left;
                    corner.VerticalAlignment = VerticalAlignment.Top;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(315));
                    break;
                case TransformBehavior.ScaleTopCenter:
                    corner.HorizontalAlignment = HorizontalAlignment.Center;
                    corner.VerticalAlignment = VerticalAlignment.Top;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(0));
                    break;
                case TransformBehavior.ScaleTopRight:
                    corner.HorizontalAlignment = HorizontalAlignment.Right;
                    corner.VerticalAlignment = VerticalAlignment.Top;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(45));
                    break;
                case TransformBehavior.ScaleRightCenter:
                    corner.HorizontalAlignment = HorizontalAlignment.Right;
                    corner.VerticalAlignment = VerticalAlignment.Center;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(90));
                    break;
                case TransformBehavior.ScaleBottomRight:
                    corner.HorizontalAlignment = HorizontalAlignment.Right;
                    corner.VerticalAlignment = VerticalAlignment.Bottom;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(135));
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    corner.HorizontalAlignment = HorizontalAlignment.Center;
                    corner.VerticalAlignment = VerticalAlignment.Bottom;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(180));
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    corner.HorizontalAlignment = HorizontalAlignment.Left;
                    corner.VerticalAlignment = VerticalAlignment.Bottom;
                    ScaleCornerRotationCursorSensor.SetAngle(corner, new ScaleCornerRotationCursorSensor(225));
                    break;
            }

            // Set for every behavior, including those without an alignment case.
            SelectionBoxBehavior.SetBehavior(corner, behavior);
            return corner;
        }

        #endregion

        #region 属性及状态更改相关

        /// <summary>
        /// Set from the first selected element only, unlike the other flags, which combine all
        /// elements.
        /// </summary>
        public bool CanChangeOrigin;

        public bool CanRotate { get; private set; }

        public bool CanHorizontalCenterScale { get; private set; }

        public bool CanVerticalCenterScale { get; private set; }

        public bool CanTranslate { get; private set; }

        public bool CanScale { get; private set; }

        /// <summary>
        /// The two center-scale flags are off whenever the permit carries FixedRatioFlag, even if
        /// the element allows that edge scaling.
        /// </summary>
        private void SetCornerState(IList<Element> elements)
        {
            if (elements == null || elements.Count <= 0) return;
            // 检查所有图元意图，只有所有图元均允许其变化时才允许界面显示
            PermittedTransforms permit = elements.GetPermittedTransform();
            CanScale = permit.HasFlag(PermittedTransforms.CornerScale);
            CanHorizontalCenterScale = permit.HasFlag(PermittedTransforms.HorizontalCenterScale)
                                       && !permit.HasFlag(PermittedTransforms.FixedRatioFlag);
            CanVerticalCenterScale = permit.HasFlag(PermittedTransforms.VerticalCenterScale)
                                     && !permit.HasFlag(PermittedTransforms.FixedRatioFlag);
            CanRotate = permit.HasFlag(PermittedTransforms.Rotate);
            CanTranslate = permit.HasFlag(PermittedTransforms.Translate);
            // Reads the first of SelectedElements, not of the elements argument.
            CanChangeOrigin = SelectedElements.First().RotationCenter.IsVisible;
        }

        /// <summary>
        /// Runs in order: origin handle, edge handles by flag, the size check, then rotate and
        /// corner scale handles.
        /// </summary>
        private void SetAllCornerVisible()
        {
            // The origin handle is created lazily only once; after that it is shown or collapsed
            // here.
            if (CanChangeOrigin && _rotateOriginCorner == null)
            {
                // On this first creation visibility is not set, so the new handle shows with its
                // default.
                _rotateOriginCorner = GeneralCornerProvider.GetRotateOriginCorner();
                UIElementChildren.Add(_rotateOriginCorner);
                RegisterEvents(_rotateOriginCorner);
            }
            else if (CanChangeOrigin)
            {
                SetOriginCornerVisible(Visibility.Visible);
            }
            else if (_rotateOriginCorner != null)
            {
                SetOriginCornerVisible(Visibility.Collapsed);
            }

            // Edge handles are built the first time either flag is set, and never removed
            // afterwards, only collapsed.
            if (CanHorizontalCenterScale || (CanVerticalCenterScale))
            {
                if (IsCenterCornerLoaded)
                {
                    var horizontalVisibility = CanHorizontalCenterScale ? Visibility.Visible : Visibility.Collapsed;
                    var verticalVisibility = CanVerticalCenterScale ? Visibility.Visible : Visibility.Collapsed;
                    SetCenterCornerVisible(horizontalVisibility, verticalVisibility, horizontalVisibility,
                        verticalVisibility);
                }
                else
                {
                    // New handles start with default visibility and are sorted out by the size
                    // check below.
                    AddCenterCorners();
                    IsCenterCornerLoaded = true;
                }
            }
            else if (IsCenterCornerLoaded)
            {
                SetCenterCornerVisible(Visibility.Collapsed);
            }

            // Must come after the flag-based pass so sides too short for a handle collapse it even
            // when the flag shows it.
            SetCenterCornerVisible();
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
            _rotateCorner.Visibility = visible;
            _rotationLine.Visibility = visible;
        }

        /// <summary>
        /// Both overloads do nothing until the edge handles have been created.
        /// </summary>
        private void SetCenterCornerVisible(Visibility visible)
        {
            if (!IsCenterCornerLoaded) return;
            _centerLeftCorner.Visibility = visible;
            _centerRightCorner.Visibility = visible;
            _centerTopCorner.Visibility = visible;
            _centerBottomCorner.Visibility = visible;
        }

        /// <summary>
        /// Arguments are in left, top, right, bottom order.
        /// </summary>
        private void SetCenterCornerVisible(Visibility leftVisibility, Visibility topVisibility,
            Visibility rightVisibility, Visibility bottomVisibility)
        {
            if (!IsCenterCornerLoaded) return;
            _centerLeftCorner.Visibility = leftVisibility;
            _centerRightCorner.Visibility = rightVisibility;
            _centerTopCorner.Visibility = topVisibility;
            _centerBottomCorner.Visibility = bottomVisibility;
        }

        private void SetScaleCornerVisible(Visibility visible)
        {
            _scaleTopLeftCorner.Visibility = visible;
            _scaleTopRightCorner.Visibility = visible;
            _scaleBottomRightCorner.Visibility = visible;
            _scaleBottomLeftCorner.Visibility = visible;
        }

        /// <summary>
        /// Expects the origin handle to exist; within this class it is called only after that is
        /// checked.
        /// </summary>
        protected void SetOriginCornerVisible(Visibility visible)
        {
            _rotateOriginCorner.Visibility = visible;
        }

        #endregion

        /// <summary>
        /// Base handling runs first so Update sees the new selection.
        /// </summary>
        protected override void OnSelectedElementChanged(object sender, EventArgs e)
        {
            base.OnSelectedElementChanged(sender, e);
            Update();
        }

        private void SetFrameLineVisible(bool enabled)
        {
            _frameLine.Visibility = ToVisibility(enabled);
        }

        /// <summary>
        /// Dash lengths are in multiples of stroke thickness, so with the 1-pixel stroke this draws
        /// 4 pixels on and 4 off; null restores a solid line.
        /// </summary>
        public void SetFrameLineDotted(bool isDotted)
        {
            _frameLine.StrokeDashArray = isDotted
                ? new DoubleCollection(new double[] { 4, 4 })
                : null;
        }
    }
}
