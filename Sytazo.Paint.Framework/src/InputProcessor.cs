/*
 * Base class that splits raw device down, move and up events into two streams for subclasses. One
 * is the raw OnDevice callbacks; the other is tap and drag callbacks built by
 * DownMoveUpToDragTapEventConverter from the main pointer only. A dictionary of active device ids
 * tracks one input session: the first down starts it and the up that empties the dictionary
 * completes it. SwitchOn needs CurrentSlide; it creates the lazily read tolerances and sets
 * switchOn, and tap/drag conversion runs only while switchOn is true. Registered IEventConverter
 * instances receive the same lifecycle and device events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 输入处理器。
	/// </summary>
	/// <remarks>
	/// 负责输入消息的分割，分割成两种类型：按下 -> 移动 -> 抬起；点击、拖拽开始、拖拽、拖拽结束。
	/// </remarks>
	public abstract class InputProcessor
	{
		/// <summary>
		/// Active devices keyed by id, each holding the args of its down; empty means no input
		/// session is in progress.
		/// </summary>
		private readonly Dictionary<int, ModeInputEventArgs> deviceInputs = new Dictionary<int, ModeInputEventArgs>();
		private bool switchOn;
		/// <summary>
		/// Latest down, move or up args from any device; the tap and drag callbacks build their
		/// args from it because the converter passes only points.
		/// </summary>
		private ModeInputEventArgs lastInput;
		/// <summary>
		/// Id of the device that opened the session; only this device feeds the tap/drag converter,
		/// and it is reset to 0 when that device lifts.
		/// </summary>
		private int mainDeviceId;
		private bool isMultiTouchEnabled = true;
		/// <summary>
		/// Set by an up whose VirtualType is Cancel; it turns the next drag completion into
		/// OnElementDragCanceled and is cleared when the session completes.
		/// </summary>
		private bool isUpCanceled;
		private readonly DownMoveUpToDragTapEventConverter downMoveUpToDragTapConverter;
		/// <summary>
		/// Created in SwitchOn and read on first use so slide settings are fetched lazily; null
		/// after SwitchOff.
		/// </summary>
		private Lazy<DeviceInputDoubleDifferentialValue> dragTolerance;
		private Lazy<DeviceInputDoubleDifferentialValue> hitTestTolerance;
		private DateTime beginTime;
		private List<IEventConverter> eventConverterList = null;
		private Slide currentSlide;

		protected InputProcessor()
		{
			// The converter reports taps and drags back through the OnNormal methods at the end of
			// this class.
			this.downMoveUpToDragTapConverter = new DownMoveUpToDragTapEventConverter(OnNormalTap, OnNormalDragStarted, OnNormalDragDelta, OnNormalDragCompleted);
		}

		private List<IEventConverter> EventConverterList
		{
			get { return this.eventConverterList; }
			set { this.eventConverterList = value; }
		}

		public void AddEventConverter(IEventConverter eventConverter)
		{
			if (eventConverter == null)
			{
				throw new ArgumentNullException("eventConverter");
			}
			// The list is created on the first add; adding the same converter a second time throws
			// ArgumentException.
			this.EventConverterList = this.EventConverterList ?? new List<IEventConverter>();
			if (this.EventConverterList.Contains(eventConverter))
			{
				throw new ArgumentException("已经添加了事件转换器，请不要重复添加");
			}
			this.EventConverterList.Add(eventConverter);
		}

		public void RaiseDeviceDown(ModeInputEventArgs e)
		{
			if (this.IsInputLocked)
			{
				return; // 所有输入启动后，直接忽略所有的其他的启动。
			}
			this.lastInput = e; // 记录最近一次数据，以便直接 OnTap 和拖拽事件存取使用。理论上每个触点数据都不一样，但由于只转换主触点，因此只保存主触点数据即可。

			// First device of a session: the starting hooks run before the device is recorded, so
			// GetDeviceCount still returns 0 inside OnInputStarting.
			if (!this.deviceInputs.Any())
			{
				this.OnInputStarting(ModeInputEventArgs.FromDeviceInput(e));

				this.beginTime = DateTime.Now;

				this.mainDeviceId = e.Id;

				this.EventConverterList?.ForEach(e1 => e1.InputStarting(e));
			}

			// Indexer assignment, so a repeated down with the same id replaces its entry instead
			// of throwing.
			this.deviceInputs[e.Id] = e;

			// With multi-touch off, secondary devices are still recorded in deviceInputs but raise
			// no callbacks.
			if (this.IsMultiTouchEnabled || this.mainDeviceId == e.Id)
			{
				PaintAggregateExceptionBuilder.DoActionsWithException(
					"Mode.OnDeviceDown 出错。",
					() => OnDeviceDown(e),
					// 转换器必须在触发输入开始之后触发。
					() =>
					{
						if (!this.switchOn)
						{
							return;
						}

						// Mouse and stylus without the right button share one branch; a
						// right-button stylus, and any device type other than mouse, stylus or
						// touch, never reach the converter.
						if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Right))
						{
							if (this.mainDeviceId != e.Id)
							{
								return;
							}
							// Worked example: a mouse tolerance of 4 at content scale 2 becomes 2
							// content units, which is still 4 units on the container.
							var tolerance = e.Type == DeviceType.Mouse ? this.dragTolerance.Value.Mouse : this.dragTolerance.Value.Stylus;
							// 将容限转换成实际内容的坐标，而非 mode inputs 容器的坐标。
							// 如果不这样做，那么 mode layer 改变缩放比时，会影响点击和拖拽的区分。
							tolerance /= Board.GetContentScale(this.CurrentSlide);
							this.downMoveUpToDragTapConverter.Down(e.Position, tolerance);
						}
						else if (e.Type == DeviceType.Touch)
						{
							if (this.mainDeviceId != e.Id)
							{
								return;
							}
							double tolerance = this.dragTolerance.Value.Touch;
							// 将容限转换成实际内容的坐标，而非 mode inputs 容器的坐标。
							// 如果不这样做，那么 mode layer 改变缩放比时，会影响点击和拖拽的区分。
							tolerance /= Board.GetContentScale(this.CurrentSlide);
							this.downMoveUpToDragTapConverter.Down(e.Position, tolerance);
						}
					},
					() => this.EventConverterList?.ForEach(e1 => e1.DeviceDown(e)));
			}
		}

		public void RaiseDeviceMove(ModeInputEventArgs e)
		{
			if (this.IsInputLocked)
			{
				return; // 所有输入启动后，直接忽略所有的其他的移动。
			}
			this.lastInput = e; // 记录最近一次数据，以便直接 OnTap 和拖拽事件存取使用。理论上每个触点数据都不一样，但由于只转换主触点，因此只保存主触点数据即可。

			// A move from an id with no recorded down still passes here; Mode.OnDeviceMove
			// converts such a move into a down.
			if (this.IsMultiTouchEnabled || this.mainDeviceId == e.Id)
			{
				PaintAggregateExceptionBuilder.DoActionsWithException(
					"Mode.OnDeviceMove 或 Mode.OnElementDragStarted 或 Mode.OnElementDragDelta 发生异常，异常的详细信息如下：",
					() => OnDeviceMove(e),
					() =>
					{
						if (!this.switchOn)
						{
							return;
						}
						//// 保持与 OnDeviceDown 的缩进对称
						if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Right))
						{
							if (this.mainDeviceId != e.Id)
							{
								return;
							}
							this.downMoveUpToDragTapConverter.Move(e.Position);
						}
						else if (e.Type == DeviceType.Touch)
						{
							if (this.mainDeviceId != e.Id)
							{
								return;
							}
							this.downMoveUpToDragTapConverter.Move(e.Position);
						}
					},
					() => this.EventConverterList?.ForEach(e1 => e1.DeviceMove(e)));
			}
		}

		public void RaiseDeviceHover(ModeInputEventArgs e)
		{
			this.OnDeviceHover(e);
		}

		public void RaiseDeviceUp(ModeInputEventArgs e)
		{
			if (this.IsInputLocked)
			{
				return; // 所有输入启动后，直接忽略所有的其他的抬起。
			}
			// Cancel is latched before the converter's Up runs, so a drag that ends on this up is
			// reported as canceled.
			if (e.VirtualType == VirtualDeviceType.Cancel)
			{
				this.isUpCanceled = true;
			}
			this.lastInput = e; // 记录最近一次数据，以便直接 OnTap 和拖拽事件存取使用。理论上每个触点数据都不一样，但由于只转换主触点，因此只保存主触点数据即可。

			// Removed before the callbacks, so an empty dictionary in the last action means this
			// was the session's final device.
			this.deviceInputs.Remove(e.Id);
			if (this.IsMultiTouchEnabled || this.mainDeviceId == e.Id)
			{
				PaintAggregateExceptionBuilder.DoActionsWithException(
					"Mode.OnDeviceUp 或 Mode.OnElementClicked 或 Mode.OnInputCompleted 或 Mode.OnElementDragCompleted 或 Mode.OnElementDragCanceled 发生异常，异常的详细信息如下：",
					() => OnDeviceUp(e),
					() =>
					{
						// 转换器必须在触发输入开始之后触发。
						if (!this.switchOn)
						{
							return;
						}
						//// 保持与 OnDeviceDown 的缩进对称
						if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Right))
						{
							if (this.mainDeviceId == e.Id)
							{
								// Clearing the main id lets the next session choose a new main
								// device; later ups from secondary devices no longer match it.
								this.mainDeviceId = 0;
								this.downMoveUpToDragTapConverter.Up(e.Position);
							}
						}
						else if (e.Type == DeviceType.Touch)
						{
							if (this.mainDeviceId == e.Id)
							{
								this.mainDeviceId = 0; // 确保在引用最后一个设备时，每次开始重新设置主触点。
								this.downMoveUpToDragTapConverter.Up(e.Position);
							}
						}
					},
					() => this.EventConverterList?.ForEach(e1 => e1.DeviceUp(e)),
					() =>
					{
						// This runs after the converter action, so a click or drag completion from
						// this up comes before OnInputCompleted. isUpCanceled is reset here, once
						// per session.
						if (!this.deviceInputs.Any())
						{
							this.OnInputCompleted(e);
							this.isUpCanceled = false;
							this.EventConverterList?.ForEach(e1 => e1.InputCompleted(e));
						}
					});
			}
			// With multi-touch off, the last device up may not be the main one; the input still
			// completes then.
			else if (!this.deviceInputs.Any())
			{
				this.OnInputCompleted(e);
				this.isUpCanceled = false;
				this.EventConverterList?.ForEach(e1 => e1.InputCompleted(e));
			}
		}

		/// <summary>
		/// 获取一个值，该值指示输入被锁定。
		/// <para>模式的使用者可以在这个状态完成对幻灯片的功能更改。</para>
		/// </summary>
		protected bool IsInputLocked => false;

		/// <summary>
		/// Does nothing without a CurrentSlide. switchOn is set in finally, so a throwing
		/// OnSwitchOn still leaves the processor switched on. In that case the event converters are
		/// skipped, because they are switched on afterwards.
		/// </summary>
		public virtual void SwitchOn()
		{
			if (this.CurrentSlide == null)
			{
				return;
			}
			this.dragTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => this.CurrentSlide.GetSettings<Settings.ThresholdBoardSettings>().DragTolerance);
			this.hitTestTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => this.CurrentSlide.GetSettings<Settings.ThresholdBoardSettings>().HitTestTolerance);

			// While switched on, a bare Escape on the slide releases mouse and stylus capture.
			this.CurrentSlide.KeyDown += this.CurrentSlide_KeyDown;
			try
			{
				this.OnSwitchOn();
			}
			finally
			{
				this.switchOn = true;
			}
			this.EventConverterList?.ForEach(e1 =>
			{
				e1.CurrentSlide = this.CurrentSlide;
				e1.SwitchOn();
			});
		}

		public virtual void SwitchOff()
		{
			if (this.CurrentSlide == null)
			{
				return;
			}
			// Kept in a local so the key handler is removed from the same slide even if
			// CurrentSlide changes during OnSwitchOff.
			var currentSlide = this.CurrentSlide;
			// Cleared first so device events arriving during OnSwitchOff skip tap/drag conversion.
			// The finally block drops the tolerances, forgets active devices and unhooks the key
			// handler even if OnSwitchOff throws.
			this.switchOn = false;
			try
			{
				this.OnSwitchOff();
			}
			finally
			{
				this.dragTolerance = null;
				this.hitTestTolerance = null;
				this.deviceInputs.Clear();
				currentSlide.KeyDown -= this.CurrentSlide_KeyDown;
			}
			this.EventConverterList?.ForEach(e1 =>
			{
				e1.SwitchOff();
				e1.CurrentSlide = null;
			});
		}

		/// <summary>
		/// 获取 device 输入数量。
		/// </summary>
		/// <returns></returns>
		protected int GetDeviceCount() => this.deviceInputs.Count;

		/// <summary>
		/// Returns the first key in the dictionary's enumeration order, which need not equal
		/// mainDeviceId; null when no device is down.
		/// </summary>
		protected int? GetMainDeviceId()
		{
			if (this.deviceInputs.Any())
			{
				return this.deviceInputs.First().Key;
			}
			return null;
		}

		protected bool ContainsDevice(int id) => this.deviceInputs.ContainsKey(id);

		/// <summary>
		/// 获取当前操作对应的幻灯片。
		/// </summary>
		public Slide CurrentSlide
		{
			get { return this.currentSlide; }
			internal set { this.currentSlide = value; }
		}

		/// <summary>
		/// 获取一个值，该值指示是否正在操作（至少有一个输入触点或按下的鼠标按键）当前模式。
		/// </summary>
		protected bool IsOperating => this.deviceInputs.Count > 0;

		/// <summary>
		/// 获取一个值，该值指示从设备按下时开始的操作持续时间。
		/// </summary>
		protected TimeSpan OperatingDuration
		{
			get
			{
				// beginTime is set at the first down of a session; when no device is down the
				// result is zero.
				if (this.IsOperating)
				{
					return DateTime.Now - this.beginTime;
				}
				return TimeSpan.Zero;
			}
		}

		[CanBeNull]
		public Board GetBoard()
		{
			// Null when there is no slide or when the slide's parent is not a Board.
			return this.CurrentSlide?.Parent as Board;
		}

		public bool IsMultiTouchEnabled
		{
			get { return this.isMultiTouchEnabled; }
			protected set
			{
				// Throws while switched on, because this value decides which devices reach the
				// callbacks during a session.
				if (this.switchOn)
				{
					throw new InvalidOperationException("不能在InputProcesser被SwitchOn时设置此属性。");
				}
				this.isMultiTouchEnabled = value;
			}
		}

		/// <summary>
		/// 设备按下。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDeviceDown(ModeInputEventArgs e) { }

		/// <summary>
		/// 设备移动。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDeviceMove(ModeInputEventArgs e) { }

		/// <summary>
		/// 设备悬停。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDeviceHover(ModeInputEventArgs e) { }

		/// <summary>
		/// 设备抬起。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDeviceUp(ModeInputEventArgs e) { }

		/// <summary>
		/// 将要发生设备输入。
		/// </summary>
		/// <param name="e">包含事件数据的对象。</param>
		protected virtual void OnInputStarting(ModeInputEventArgs e) { }

		/// <summary>
		/// 输入完成。
		/// </summary>
		/// <remarks>
		/// 当这里已经触发的时候，<see cref="IsInputLocked"/> 的值会回归 false，此时可以做安全的状态改变。
		/// </remarks>
		/// <param name="e">包含事件数据的对象。</param>
		protected virtual void OnInputCompleted(ModeInputEventArgs e) { }

		/// <summary>
		/// 点击一个元素。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnElementClicked(ModeInputEventArgs e) { }

		/// <summary>
		/// 开始拖拽一个元素。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnElementDragStarted(ModeInputDragEventArgs e) { }

		/// <summary>
		/// 拖拽一个元素。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnElementDragDelta(ModeInputDragEventArgs e) { }

		/// <summary>
		/// 拖拽一个元素结束。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnElementDragCompleted(ModeInputDragEventArgs e) { }

		/// <summary>
		/// 拖拽一个元素取消。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnElementDragCanceled(ModeInputDragEventArgs e) { }

		protected virtual void OnSwitchOn() { }

		protected virtual void OnSwitchOff() { }

		private void CurrentSlide_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
			{
				Mouse.Capture(null);
				Stylus.Capture(null);
			}
		}

		/// <summary>
		/// The converter's points are not used; the click args are copied from lastInput, the most
		/// recent device event.
		/// </summary>
		private void OnNormalTap(Point originPoint, Point currentPoint)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			this.OnElementClicked(ModeInputEventArgs.FromDeviceInput(this.lastInput));
		}

		private void OnNormalDragStarted(Point originPoint, Point currentPoint, Vector offsetToOrigin, Vector offsetToLast)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			this.OnElementDragStarted(ModeInputDragEventArgs.FromDeviceInput(this.lastInput, originPoint, currentPoint, offsetToOrigin, offsetToLast));
		}

		private void OnNormalDragDelta(Point originPoint, Point currentPoint, Vector offsetToOrigin, Vector offsetToLast)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			this.OnElementDragDelta(ModeInputDragEventArgs.FromDeviceInput(this.lastInput, originPoint, currentPoint, offsetToOrigin, offsetToLast));
		}

		private void OnNormalDragCompleted(Point originPoint, Point currentPoint, Vector offsetToOrigin, Vector offsetToLast)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			var eventArgs = ModeInputDragEventArgs.FromDeviceInput(this.lastInput, originPoint, currentPoint, offsetToOrigin, offsetToLast);
			// When the up was a cancel, the same args go to OnElementDragCanceled instead of
			// OnElementDragCompleted.
			if (this.isUpCanceled)
			{
				this.OnElementDragCanceled(eventArgs);
				return;
			}
			this.OnElementDragCompleted(eventArgs);
		}

		protected double GetAllowance(DeviceType type, DeviceInputDoubleDifferentialValue allowance = null)
		{
			// Uses the given allowance, otherwise the slide's hit-test tolerance, which reading
			// Value here loads on first use. Returns 1 when neither exists, for example before
			// SwitchOn, and 0 for device types other than mouse, touch and stylus.
			var effectiveAllowance = allowance ?? this.hitTestTolerance?.Value;
			if (effectiveAllowance == null) return 1;
			switch (type)
			{
				case DeviceType.Mouse:
					return effectiveAllowance.Mouse;

				case DeviceType.Touch:
					return effectiveAllowance.Touch;

				case DeviceType.Stylus:
					return effectiveAllowance.Stylus;
			}
			return 0;
		}

		/// <summary>
		/// These read the keyboard's modifier state at the moment of the call, not the state stored
		/// with an input event.
		/// </summary>
		protected static bool WithShift => Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

		protected static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);

		protected static bool WithAlt => Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
	}
}
