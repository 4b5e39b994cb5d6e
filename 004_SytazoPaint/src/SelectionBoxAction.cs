/*
 * Turns left-button drags from mouse, touch or stylus on an element inside a selection box into
 * Starting, DragStarted, DragDelta, DragCompleted, Completed and Canceled events. OnAttached
 * creates a DeviceInputDragTapSource with the current Tolerance, and that source feeds the drag
 * callbacks. Positions are rounded to a precision chosen from the slide's content scale when input
 * starts, and moves smaller than 0.1 are dropped. The origin, last position and last delta
 * arguments are kept between callbacks, so each delta carries both its total and its step vector,
 * and modifier keys during a drag replay the last delta.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
  /// <summary>
  ///     选择框行为
  /// </summary>
  public class SelectionBoxAction : DeviceAction
  {
    /// <summary>
    /// Minimum change on either axis, after rounding, for a delta to be forwarded.
    /// </summary>
    private const Double DoubleTolerance = 0.1d;

    private DeviceInputDoubleDifferentialValue _tolerance;
    private DeviceInputDragTapSource _deviceEventInput;
    /// <summary>
    /// Decimal places used in Math.Round for positions; set in OnInputStarting.
    /// </summary>
    private Int32 _digits;
    private Point _originPosition;
    private Point _lastPosition;
    /// <summary>
    /// True from drag start until completion; only then do modifier keys replay a delta.
    /// </summary>
    private Boolean _isDragging;

    /// <summary>
    ///     获取属性的默认值。
    /// </summary>
    public static readonly DeviceInputDoubleDifferentialValue DefaultTolerance = new DeviceInputDoubleDifferentialValue ( 1, 16, 4 );

    /// <summary>
    ///     获取绘制操作的目标选择框
    /// </summary>
    public ISelectionBox SelectionBox {
      get { return FindSelectionBox ( AssociatedObject ); }
    }

    internal ISelectionOperator SelectionOperator {
      get { return FindSelectionOperator ( AssociatedObject ); }
    }

    /// <summary>
    ///     获取选择的元素
    /// </summary>
    public IList<Element> SelectedElements {
      get { return SelectionBox.SelectedElements; }
    }

    /// <summary>
    ///     获取第一个选中元素所在的幻灯片
    /// </summary>
    protected Slide CurrentSlide {
      // First throws InvalidOperationException when nothing is selected.
      get { return Slide.GetSlide ( SelectedElements.First () ); }
    }

    /// <summary>
    /// The search starts at the parent, so the element itself never counts. It walks up to the root
    /// and throws if no ancestor is a selection box.
    /// </summary>
    [Pure]
    [NotNull]
    private static ISelectionBox FindSelectionBox ( [NotNull] DependencyObject element ) {
      DependencyObject parentElement;
      while ( element != null ) {
        parentElement = VisualTreeHelper.GetParent ( element );
        var s = parentElement as ISelectionBox;
        if ( s != null ) {
          return s;
        }
        element = parentElement;
      }
      throw new InvalidOperationException ( @"附加选择框行为的元素必须在选择框上，请使用 ISelectionBox 标记一个元素是选择框类型。" );
    }

    [Pure]
    [NotNull]
    private static ISelectionOperator FindSelectionOperator ( [NotNull] DependencyObject element ) {
      // The selection box itself must also implement ISelectionOperator, otherwise the cast
      // throws.
      var result = (ISelectionOperator)FindSelectionBox ( element );
      if ( result == null ) {
        throw new InvalidOperationException ( @"选择框不在一个可以呈现并操作的容器中。" );
      }
      return result;
    }

    [NotNull]
    private UIElement EventHost {
      get { return (UIElement)AssociatedObject; }
    }

    /// <summary>
    ///     获取或设置允许误差值
    /// </summary>
    /// <remarks>
    ///     由于触摸设备的精度影响，通常在做判断运算的时候受到很大影响，判断该当前是否为对某个元素的点击操作时需要对输入设备的类型进行判断和区分<br/>
    ///     而且，当答题器设备接入的时候，其移动并不是单像素点的，需要对具体的允许移动区间进行界定
    /// </remarks>
    [DefaultValue ( typeof ( DeviceInputDoubleDifferentialValue ), "1, 16, 4" )]
    public DeviceInputDoubleDifferentialValue Tolerance {
      // Lazily falls back to DefaultTolerance. The value reaches the input source only in
      // OnAttached.
      get { return _tolerance ?? ( _tolerance = DefaultTolerance ); }
      set {
        // Each device component must be zero or more.
        if ( value.Mouse < 0 || value.Touch < 0 || value.Stylus < 0 ) {
          throw new ArgumentException ( "容差值必须大于或等于 0。" );
        }
        _tolerance = value;
      }
    }

    #region 附加行为生命周期

    /// <inheritdoc />
    protected override void OnAttached () {
      // Detaching any previous source first keeps handlers from being hooked twice when the
      // behavior is re-attached.
      _deviceEventInput?.Detach ();
      _deviceEventInput = new DeviceInputDragTapSource ( EventHost, Tolerance, false );
      _deviceEventInput.Attach ( OnDragStarted, OnDragDelta, OnDragCompleted );
      _deviceEventInput.InputStarting += OnInputStarting;
      _deviceEventInput.InputCompleted += OnInputCompleted;
    }

    /// <inheritdoc />
    protected override void OnDetaching () {
      _deviceEventInput.Detach ();
    }

    private void OnInputStarting ( Object sender, DeviceInputStartingEventArgs e ) {
      if ( e.Button != DeviceButton.Left ) {
        return;
      }
      // Higher zoom keeps finer positions: for example, scale 1.2 rounds to whole units, 4 to one
      // decimal place and 20 to two decimal places.
      var scale = Board.GetContentScale ( CurrentSlide );
      if ( scale <= 1.5 ) {
        _digits = 0;
      }
      else if ( scale <= 10 ) {
        _digits = 1;
      }
      else {
        _digits = 2;
      }
      _deviceEventInput.Container = ( (UIElement)SelectionOperator ).VisualAncestor<Adorner> ();
      ( (UIElement)SelectionOperator ).Focus ();
      OnStarting ();
    }

    private void OnInputCompleted ( Object sender, DeviceInputCompletedEventArgs e ) {
      if ( e.Button != DeviceButton.Left ) {
        return;
      }
      _isDragging = false;
      if ( e.VirtualType == VirtualDeviceType.Cancel ) {
        OnCanceled ();
      }
      else {
        OnCompleted ();
      }
    }

    private void OnDragStarted ( Object sender, DeviceInputDragEventArgs e ) {
      if ( e.Button != DeviceButton.Left ) {
        return;
      }
      var x = Math.Round ( e.Position.X, _digits );
      var y = Math.Round ( e.Position.Y, _digits );
      _originPosition = new Point ( x, y );
      _lastPosition = _originPosition;
      // Cleared so that a modifier pressed before the first delta replays nothing.
      _lastDragArgs = null;
      // The start event carries the rounded origin as both start and current point, with zero
      // vectors.
      e = new DeviceInputDragEventArgs ( e.Id, e.Type, e.Button, _originPosition, _originPosition, default ( Vector ), default ( Vector ) );
      ( (UIElement)SelectionOperator ).PreviewKeyDown += Operator_KeyPress;
      ( (UIElement)SelectionOperator ).PreviewKeyUp += Operator_KeyPress;
      // The finally block marks the drag active even if a DragStarted handler throws.
      try {
        OnDragStarted ( e );
      }
      finally {
        _isDragging = true;
      }
    }

    private DeviceInputDragEventArgs _lastDragArgs;

    private void OnDragDelta ( Object sender, DeviceInputDragEventArgs e ) {
      // Multi-touch input is ignored here.
      if ( TouchHelper.GetTouchPointsCount () > 1 ) {
        return;
      }
      if ( e.Button != DeviceButton.Left ) {
        return;
      }
      var x = Math.Round ( e.Position.X, _digits );
      var y = Math.Round ( e.Position.Y, _digits );
      // Example with 0 digits: last (10, 10) and raw (10.4, 10.2) round to (10, 10), so the move
      // is dropped.
      if ( Math.Abs ( _lastPosition.X - x ) < DoubleTolerance && Math.Abs ( _lastPosition.Y - y ) < DoubleTolerance ) {
        return;
      }
      var offset = new Point ( x, y );
      // The arguments carry the origin, the current point, the total vector from the origin and
      // the step since the last forwarded point.
      e = new DeviceInputDragEventArgs ( e.Id, e.Type, e.Button, _originPosition, offset, offset - _originPosition, offset - _lastPosition );
      _lastPosition = offset;
      _lastDragArgs = e;
      OnDragDelta ( e );
    }

    private void OnDragCompleted ( Object sender, DeviceInputDragEventArgs e ) {
      if ( e.Button != DeviceButton.Left ) {
        return;
      }
      var x = Math.Round ( e.Position.X, _digits );
      var y = Math.Round ( e.Position.Y, _digits );
      var offset = new Point ( x, y );
      // The completion arguments use the rounded end point and keep the source's VirtualType, so a
      // cancelled drag raises Canceled instead of DragCompleted.
      e = new DeviceInputDragEventArgs ( e.Id, e.Type, e.Button, _originPosition, offset, offset - _originPosition, offset - _lastPosition ) {
        VirtualType = e.VirtualType
      };
      ( (UIElement)SelectionOperator ).PreviewKeyDown -= Operator_KeyPress;
      ( (UIElement)SelectionOperator ).PreviewKeyUp -= Operator_KeyPress;
      _isDragging = false;
      if ( e.VirtualType == VirtualDeviceType.Cancel ) {
        OnCanceled ();
      }
      else {
        OnDragCompleted ( e );
      }
    }

    #endregion

    /// <summary>
    ///     当绘制操作开始时发生。
    /// </summary>
    public event EventHandler Starting;

    /// <summary>
    ///     当绘制操作成功完成时发生。
    /// </summary>
    public event EventHandler Completed;

    /// <summary>
    ///     当绘制操作被取消时发生。
    /// </summary>
    public event EventHandler Canceled;

    /// <summary>
    ///     当按下继续绘制操作输入时发生。
    /// </summary>
    public event DeviceInputDragEventHandler DragStarted;

    /// <summary>
    ///     当继续绘制操作输入时发生。
    /// </summary>
    public event DeviceInputDragEventHandler DragDelta;

    /// <summary>
    ///     当抬起继续绘制操作输入时发生。
    /// </summary>
    public event DeviceInputDragEventHandler DragCompleted;

    private void OnStarting () {
      Starting?.Invoke ( this, EventArgs.Empty );
    }

    private void OnCompleted () {
      Completed?.Invoke ( this, EventArgs.Empty );
    }

    private void OnCanceled () {
      Canceled?.Invoke ( this, EventArgs.Empty );
    }

    private void OnDragStarted ( DeviceInputDragEventArgs e ) {
      DragStarted?.Invoke ( this, e );
    }

    private void OnDragDelta ( DeviceInputDragEventArgs e ) {
      DragDelta?.Invoke ( this, e );
    }

    private void OnDragCompleted ( DeviceInputDragEventArgs e ) {
      DragCompleted?.Invoke ( this, e );
    }

    /// <summary>
    /// These read the live keyboard state when called.
    /// </summary>
    protected static Boolean WithCtrl => Keyboard.Modifiers.HasFlag ( ModifierKeys.Control );
    protected static Boolean WithShift => Keyboard.Modifiers.HasFlag ( ModifierKeys.Shift );
    protected static Boolean WithAlt => Keyboard.Modifiers.HasFlag ( ModifierKeys.Alt );

    private void Operator_KeyPress ( Object sender, KeyEventArgs e ) {
      // Auto-repeat is ignored, so holding a key replays only once.
      if ( !_isDragging || e.IsRepeat ) {
        return;
      }
      var key = (Int32)e.Key;
      // The range LeftShift to RightCtrl covers both Shift keys and both Ctrl keys. Alt arrives as
      // SystemKey. Replaying the last delta lets handlers react to the changed modifiers without
      // the pointer moving.
      if ( key >= (Int32)Key.LeftShift && key <= (Int32)Key.RightCtrl || ( e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt ) ) {
        //Shift、Ctrl 与左右 Alt 键触发拖动事件
        if ( _lastDragArgs != null ) {
          OnDragDelta ( _lastDragArgs );
        }
      }
    }
  }
}
