/*
 * Turns raw pointer input on an element inside a selection box into selection-box events:
 * primary-button drags become Starting, DragStarted, DragDelta, DragCompleted and then Completed
 * or Canceled. OnAttached builds a DeviceInputDragTapSource over the host element with the current
 * Tolerance and routes its callbacks through the handlers below. Positions are rounded to a number
 * of digits chosen from the slide's content scale when input starts. Key handlers are hooked on
 * the selection operator only between drag start and drag completion. In that window Esc cancels,
 * and pressing or releasing a modifier replays the last drag delta.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
	/// <summary>
	/// 选择框动作。
	/// </summary>
	public class SelectionBoxAction : DeviceAction
	{

		/// <summary>
		/// 选择框。
		/// </summary>
		public ISelectionBox SelectionBox => FindSelectionBox( AssociatedObject );

		/// <summary>
		/// 选择框的选择操作器。
		/// </summary>
		internal ISelectionOperator SelectionOperator => FindSelectionOperator( AssociatedObject );

		/// <summary>
		/// 被选择框包含、选择的元素。
		/// </summary>
		public System.Collections.Generic.IList< Element > SelectedElements => SelectionBox.SelectedElements;

		/// <summary>
		/// 当前幻灯片。
		/// </summary>
		protected Slide CurrentSlide => Slide.GetSlide( SelectedElements.First() );

        /// <summary>
        /// Walks visual parents upward and returns the first one that implements ISelectionBox; the
        /// starting element itself is never tested. It throws once GetParent returns null at the
        /// root. Every read of SelectionBox, SelectionOperator or SelectedElements repeats this
        /// walk.
        /// </summary>
        [Pure, NotNull]
        private static ISelectionBox FindSelectionBox( [NotNull] DependencyObject element )
        {
            // Kept because element is overwritten during the walk, and the error message needs the
            // type of the element the search started from.
            DependencyObject source = element;
            // 在可视化树中向上查找选择框。
            while( element is not null )
            {
                DependencyObject? parent = System.Windows.Media.VisualTreeHelper.GetParent( element );
                if( parent is ISelectionBox selectionBox )
                {
                    return selectionBox;
                }
                element = parent;
            }

            throw new InvalidOperationException( "附加选择框行为的元素必须在选择框上，请使用 ISelectionBox 标记一个元素是选择框类型。Element: " + source?.GetType().Name );
        }

        /// <summary>
        /// The operator is the found selection box itself, cast to ISelectionOperator; a box that
        /// lacks that interface throws here.
        /// </summary>
        [Pure, NotNull]
		private static ISelectionOperator FindSelectionOperator( [NotNull] DependencyObject element )
		{
			if( FindSelectionBox( element ) is not ISelectionOperator selectionOperator )
			{
				throw new InvalidOperationException( "选择框不在一个可以呈现并操作的容器中。" );
			}
			return selectionOperator;
		}

		/// <summary>
		/// 触发 <see cref="InputEvent{TEventArgs}"/> 的事件宿主。
		/// </summary>
		[NotNull]
		private UIElement EventHost => (UIElement)AssociatedObject;

		/// <summary>
        /// 获取或设置合理的选择框计算容差误差值。
        /// </summary>
        [DefaultValue( typeof( DeviceInputDoubleDifferentialValue ), "1, 16, 4" )]
        public DeviceInputDoubleDifferentialValue Tolerance
        {
	        // The first read stores DefaultTolerance in the field, so later reads return that same
	        // value.
	        get => _tolerance ??= DefaultTolerance;
	        set
	        {
		        // A negative value for any device type is rejected, while zero is allowed. The
		        // value is only read in OnAttached, so setting it after attachment does not change
		        // the running drag source.
		        if( value.Mouse < 0 || value.Touch < 0 || value.Stylus < 0 )
		        {
			        throw new ArgumentException( "容差值必须大于或等于 0。" );
		        }
		        _tolerance = value;
	        }
        }

        /// <summary>
        /// 默认的容差值，其中鼠标点设备的容差值为 1，触控点设备的容差值为 16，笔式点设备的容差值为 4。
        /// </summary>
        public static readonly DeviceInputDoubleDifferentialValue DefaultTolerance = new DeviceInputDoubleDifferentialValue( 1, 16, 4 );

        #region 拖动操作的抽象

        protected override void OnAttached()
        {
	        // Detaches any earlier source first so that attaching again does not leave a second
	        // set of input handlers live.
	        _dragTapSource?.Detach();
			_dragTapSource = new DeviceInputDragTapSource( EventHost, Tolerance, false );
			_dragTapSource.Attach( OnDragStarted, OnDragDelta, OnDragCompleted );
			_dragTapSource.InputStarting += OnInputStarting;
			_dragTapSource.InputCompleted += OnInputCompleted;
        }

        /// <summary>
        /// Relies on OnAttached having run; without it _dragTapSource is null.
        /// </summary>
        protected override void OnDetaching() => _dragTapSource.Detach();

        private void OnInputStarting( object sender, DeviceInputStartingEventArgs e )
        {
	        // Only the primary button is handled; other buttons raise none of this action's
	        // events.
	        if( e.Button == DeviceButton.Primary )
	        {
		        // 缩放小于等于 1.5 的情况下，使用整数舍入
				// 缩放小于等于 10.0 的情况下，使用 1 位小数舍入
				// 缩放大于 10.0 的情况下，使用 2 位小数舍入
				Slide? slide = CurrentSlide;
		        // Worked example: an X of 10.46 becomes 10 at scale 1.2 (0 digits), 10.5 at scale
		        // 4 (1 digit), and stays 10.46 at scale 12 (2 digits).
		        double scale;
		        // Falls back to scale 1 and logs an error rather than failing. CurrentSlide calls
		        // First() on SelectedElements, so an empty selection throws before this check.
		        if( slide is null )
		        {
			        scale = 1.0;
			        Element element = SelectedElements.First();
			        Sytazo.Diagnostics.Trace.Tracer.Error( "选择框拖动过程，发现元素 " + element.GetType().FullName + " 已经不在页面上", new[] { "选择框" } );
		        }
		        else
		        {
			        scale = Board.GetContentScale( slide );
		        }
		        if( scale <= 1.5 )
		        {
			        _roundDigits = 0;
		        }
		        else if( scale <= 10.0 )
		        {
			        _roundDigits = 1;
		        }
		        else
		        {
			        _roundDigits = 2;
		        }

		        // Focusing the operator is what lets its PreviewKeyDown and PreviewKeyUp handlers,
		        // hooked at drag start, receive Esc and modifier keys.
		        _dragTapSource.Container = ( (UIElement)SelectionOperator ).VisualAncestor<Adorner>();
		        ( (UIElement)SelectionOperator ).Focus();
		        OnStarting();
	        }
        }
        private void OnInputCompleted( object sender, DeviceInputCompletedEventArgs e )
        {
	        // Clears _working and ends the whole input: a tap raises Canceled, anything else
	        // raises Completed.
	        if( e.Button == DeviceButton.Primary )
	        {
		        _working = false;
		        if( e.VirtualType == VirtualDeviceType.Tap )
		        {
			        OnCanceled();
		        }
		        else
		        {
			        OnCompleted();
		        }
	        }
        }
        private void OnDragStarted( object sender, DeviceInputDragEventArgs e )
        {
	        if( e.Button == DeviceButton.Primary )
	        {
		       // The origin is rounded with the digits picked in OnInputStarting, and _previous
		       // starts there too. Clearing _lastDragEventArgs stops a modifier key pressed before
		       // the first delta from replaying an older drag.
		       double x = Math.Round( e.Position.X, _roundDigits );
				double y = Math.Round( e.Position.Y, _roundDigits );
				_origin = new Point( x, y );
		        _previous = _origin;
		        _lastDragEventArgs = null;

				// Listeners get the rounded origin as both start and current point, with zero
				// total and incremental vectors.
				e = new DeviceInputDragEventArgs( e.Id, e.Type, e.Button, _origin, _origin, new Vector(), new Vector() );
				( (UIElement)SelectionOperator ).PreviewKeyDown += Operator_KeyPress;
				( (UIElement)SelectionOperator ).PreviewKeyUp += Operator_KeyPress;

				try
				{
					OnDragStarted( e );
				}
				finally
				{
					// Set in finally, so modifier-key replays are enabled even if a DragStarted
					// handler throws.
					_working = true;
				}
	        }
        }
        private void OnDragDelta( object sender, DeviceInputDragEventArgs e )
        {
	        // While more than one touch point is down, deltas are dropped without updating
	        // _previous.
	        if( TouchHelper.GetTouchPointsCount() > 1 )
	        {
		        return;
	        }

	        if( e.Button == DeviceButton.Primary )
	        {
		        double x = Math.Round( e.Position.X, _roundDigits );
				double y = Math.Round( e.Position.Y, _roundDigits );
				// A move is skipped only when both axes changed by less than 0.1. _previous stays
				// put, so small moves add up. At 2 digits with _previous (10, 10), (10.05, 10.08)
				// is skipped but (10.12, 10.08) passes. At 0 digits any change is at least 1 and
				// always passes.
				if( Math.Abs( _previous.X - x ) < MinMoveToForceMove && Math.Abs( _previous.Y - y ) < MinMoveToForceMove )
				{
					return;
				}

		        var current = new Point( x, y );
				// The total vector is measured from the origin and the incremental one from the
				// previous point. With origin (10, 10), previous (12, 10) and current (15, 11),
				// the total is (5, 1) and the increment is (3, 1).
				e = new DeviceInputDragEventArgs( e.Id, e.Type, e.Button, _origin, current, current - _origin, current - _previous );
				_previous = current;

				// Stored so that Operator_KeyPress can raise it again when a modifier changes.
				_lastDragEventArgs = e;
				OnDragDelta( e );
	        }
        }

        private void OnDragCompleted( object sender, DeviceInputDragEventArgs e )
        {
	        if( e.Button == DeviceButton.Primary )
	        {
		        // 进行四舍五入后再生成虚拟拖曳事件参数。
		        double x = Math.Round( e.Position.X, _roundDigits );
				double y = Math.Round( e.Position.Y, _roundDigits );
				var current = new Point( x, y );
				// Completion skips the minimum-move filter and copies VirtualType from the
				// incoming args, so a tap can be told apart below.
				e = new DeviceInputDragEventArgs( e.Id, e.Type, e.Button, _origin, current, current - _origin, current - _previous )
				    {
						VirtualType = e.VirtualType
				    };

				( (UIElement)SelectionOperator ).PreviewKeyDown -= Operator_KeyPress;
				( (UIElement)SelectionOperator ).PreviewKeyUp -= Operator_KeyPress;

				// A tap raises Canceled in place of DragCompleted, and its drag is not reported as
				// completed.
				_working = false;
				if( e.VirtualType == VirtualDeviceType.Tap )
		        {
			        OnCanceled();
		        }
		        else
		        {
			        OnDragCompleted( e );
		        }
	        }
        }

        /// <summary>
        /// 响应键盘的按下和松开事件。
        /// </summary>
        private void Operator_KeyPress( object sender, KeyEventArgs e )
        {
	        // Auto-repeat is ignored, so holding a key neither cancels repeatedly nor floods
	        // listeners with replayed deltas.
	        if( e.IsRepeat )
	        {
		        return;
	        }

			// Esc 键按下或释放的时候将取消操作。
			if( e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None )
	        {
		        // Checked before _working, so Esc cancels through the drag source even when
		        // _working is false.
		        _dragTapSource.Cancel();
	        }

			// 当处于拖曳中时，Ctrl、Shift、Alt 的按下和松开都会触发拖动。内部单独触发一次移动事件。 Trigger Drag Event Delta
			if( !_working )
	        {
		        return;
	        }
			// In WPF's Key enum the range LeftShift through RightCtrl covers both Shift and both
			// Ctrl keys. Alt arrives as Key.System with the real key in SystemKey, so it is tested
			// separately.
			int key = (int)e.Key;
	        if(
		        key >= (int)Key.LeftShift && key <= (int)Key.RightCtrl ||
		        e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt
	        )
	        {
		        if( _lastDragEventArgs is not null )
		        {
			        // The same args, with the same positions and vectors, are raised again so
			        // DragDelta listeners can react to the new WithCtrl, WithShift or WithAlt
			        // state without the pointer moving.
			        OnDragDelta( _lastDragEventArgs );
		        }
	        }
        }
        

        /// <summary>
		/// 判断当前是否用户按住了 Ctrl 建。
		/// </summary>
		protected static bool WithCtrl => Keyboard.Modifiers.HasFlag( ModifierKeys.Control );

		/// <summary>
		/// 判断当前是否用户按住了 Shift 建。
		/// </summary>
		protected static bool WithShift => Keyboard.Modifiers.HasFlag( ModifierKeys.Shift );

		/// <summary>
		/// 判断当前是否用户按住了 Alt 建。
		/// </summary>
		protected static bool WithAlt => Keyboard.Modifiers.HasFlag( ModifierKeys.Alt );

		/// <summary>
		/// 当用户开始拖曳选择框时触发。
		/// </summary>
		public event EventHandler? Starting;
		/// <summary>
		/// 当用户完成选择框时触发。
		/// </summary>
		public event EventHandler? Completed;
		/// <summary>
		/// 当用户取消选择框时触发。
		/// </summary>
		public event EventHandler? Canceled;
		/// <summary>
		/// 当用户选择框时触发。
		/// </summary>
		public event DeviceInputDragEventHandler? DragStarted;
		/// <summary>
		/// 当用户拖曳选择框经过一小段位移后触发。
		/// </summary>
		public event DeviceInputDragEventHandler? DragDelta;
		/// <summary>
		/// 当用户完成拖曳选择框时触发。
		/// </summary>
		public event DeviceInputDragEventHandler? DragCompleted;

		/// <summary>
		/// 触发 <see cref="Starting"/> 事件。
		/// </summary>
		private void OnStarting() => Starting?.Invoke( this, EventArgs.Empty );

		/// <summary>
		/// 触发 <see cref="Completed"/> 事件。
		/// </summary>
		private void OnCompleted() => Completed?.Invoke( this, EventArgs.Empty );

		/// <summary>
		/// 触发 <see cref="Canceled"/> 事件。
		/// </summary>
		private void OnCanceled() => Canceled?.Invoke( this, EventArgs.Empty );

		/// <summary>
		/// 触发 <see cref="DragStarted"/> 事件。
		/// </summary>
		private void OnDragStarted( DeviceInputDragEventArgs e ) => DragStarted?.Invoke( this, e );

		/// <summary>
		/// 触发 <see cref="DragDelta"/> 事件。
		/// </summary>
		private void OnDragDelta( DeviceInputDragEventArgs e ) => DragDelta?.Invoke( this, e );
		
		/// <summary>
		/// 触发 <see cref="DragCompleted"/> 事件。
		/// </summary>
		private void OnDragCompleted( DeviceInputDragEventArgs e ) => DragCompleted?.Invoke( this, e );
        #endregion

		#region Private Category

		private DeviceInputDoubleDifferentialValue? _tolerance;
		private DeviceInputDragTapSource _dragTapSource;
		/// <summary>
		/// Rewritten at each primary-button input start, from the slide's content scale.
		/// </summary>
		private int _roundDigits = 0;
		private Point _origin;
		private Point _previous;
		/// <summary>
		/// True from drag start until drag or input completion; it gates modifier-key replays.
		/// </summary>
		private bool _working = false;
		/// <summary>
		/// Minimum per-axis change, in the same units as the rounded position, before a DragDelta
		/// is raised.
		/// </summary>
		private const double MinMoveToForceMove = 0.1;

		private DeviceInputDragEventArgs? _lastDragEventArgs = null;

		#endregion
	}
}
