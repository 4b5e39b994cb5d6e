/*
 * Turns raw device down, move, hover and up notifications into a gesture lifecycle for a mode or
 * filter. Pressed devices are tracked by id, and the first press of a gesture raises
 * OnInputStarting and records that device. Only that device feeds a
 * DownMoveUpToDragTapEventConverter, whose callbacks raise OnElementClicked and the drag hooks
 * from the most recent device event. When the last device lifts, OnInputCompleted runs. SwitchOn
 * creates the lazily read tolerances and sets the active flag that gates converter feeding;
 * SwitchOff clears them and the tracked devices. The static IsInputLocked flag silences every
 * processor at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 交互处理器的基类。
    /// </summary>
    public abstract class InputProcessor
    {
        /// <summary>
        /// 输入事件转换器。
        /// </summary>
        private readonly DownMoveUpToDragTapEventConverter _eventConverter;

        /// <summary>
        /// 与当前处理器关联的设备。
        /// Key 是设备 Id，Value 是最近的设备接触信息。
        /// </summary>
        private readonly Dictionary<int, ModeInputEventArgs> _devices = new Dictionary<int, ModeInputEventArgs>();

        /// <summary>
        /// True from SwitchOn until SwitchOff. The converter is fed only while it is set, which
        /// also means the tolerance lazies exist whenever they are read.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Latest down, move or up event. The converter callbacks receive only points, so they take
        /// device type, button and element from here.
        /// </summary>
        private ModeInputEventArgs _currentInputEventArgs;
        /// <summary>
        /// Id of the device that started the current gesture. It alone drives tap and drag
        /// detection and is reset to 0 when that device lifts.
        /// </summary>
        private int _firstMouseDownId;
        /// <summary>
        /// Set when a pen-eraser up arrives, so the drag completion becomes a cancel; cleared only
        /// when the whole interaction completes.
        /// </summary>
        private bool _isCanceled;
        private bool _isMultiTouchEnabled = true;

        /// <summary>
        /// Each lazy reads the slide settings on first use after SwitchOn and is null while
        /// switched off.
        /// </summary>
        private Lazy<DeviceInputDoubleDifferentialValue> _dragTolerance;
        private Lazy<DeviceInputDoubleDifferentialValue> _hitTolerance;

        /// <summary>
        /// Read by OperatingDuration and only meaningful while a device is pressed.
        /// </summary>
        private DateTime _inputStartedTime;

        protected InputProcessor()
        {
            // Binds the converter to the four private callbacks, which forward to the overridable
            // click and drag hooks.
            this._eventConverter = new DownMoveUpToDragTapEventConverter(OnNormalTap,
                OnNormalDragStarted, OnNormalDragDelta, OnNormalDragCompleted);
        }

        /// <summary>
        /// 响应设备按下的事件。将按下的点转换给模式，开启 GC（Gesture Capture）。
        /// 如果当前没有正在进行的交互，那么执行交互开始的回调。
        /// </summary>
        /// <param name="e">附加的设备事件数据。</param>
        internal void RaiseDeviceDown(ModeInputEventArgs e)
        {
            // While inputs are locked, the press is not recorded, so it never counts toward
            // starting or completing an interaction.
            if (IsInputLocked)
            {
                return;
            }

            _currentInputEventArgs = e;

            // An empty device table means this press opens a new interaction; later presses during
            // it only join the table.
            if (!_devices.Any())
            {
                OnInputStarting(ModeInputEventArgs.FromDeviceInput(e));
                // The start time is taken after OnInputStarting returns.
                _inputStartedTime = DateTime.Now;

                _firstMouseDownId = e.Id;
            }

            // The indexer overwrites the entry for a repeated id instead of throwing.
            _devices[e.Id] = e;

            // With multi-touch off, only the gesture's first device reaches OnDeviceDown and the
            // converter, though other devices are still counted in the table.
            if (IsMultiTouchEnabled || _firstMouseDownId == e.Id)
            {
                // Both actions run even if OnDeviceDown throws, so the converter still sees the
                // press; any exceptions are thrown after both actions.
                Paint.PaintAggregateExceptionBuilder.DoActionsWithException(
                    "Mode.OnDeviceDown 出错。",
                    () =>
                        {
                            this.OnDeviceDown(e);
                        },
                    () =>
                        {
                            if (!_isActive) return;

                            // Mouse and non-middle-button stylus input share one path.
                            // Middle-button stylus input and device types other than mouse, stylus
                            // and touch never feed the converter.
                            if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Middle))
                            {
                                if (this._firstMouseDownId != e.Id) return;
                                var allowance = e.Type == DeviceType.Mouse ? _dragTolerance.Value.Mouse : _dragTolerance.Value.Stylus;
                                // The drag tolerance is divided by the board's content scale: a
                                // mouse tolerance of 4 at a content scale of 2 gives an allowance
                                // of 2.
                                allowance /= Board.GetContentScale(CurrentSlide);

                                this._eventConverter.Down(e.Position, allowance);
                                return;
                            }

                            if (e.Type == DeviceType.Touch)
                            {
                                if (this._firstMouseDownId != e.Id) return;
                                double allowance = _dragTolerance.Value.Touch / Board.GetContentScale(CurrentSlide);
                                this._eventConverter.Down(e.Position, allowance);
                            }

                        });
            }
        }

        /// <summary>
        /// 响应设备按下移动（移出画板边缘）的事件。将移动的点转换给模式。
        /// 如果处理器依然在 GC 状态内部，那么响应依然存活。
        /// </summary>
        /// <param name="e">附加的设备事件数据。</param>
        internal void RaiseDeviceMove(ModeInputEventArgs e)
        {
            if (IsInputLocked)
            {
                return;
            }

            _currentInputEventArgs = e;

            // Moves are not stored in the device table. Only the first device's moves advance the
            // converter, which may then raise the drag-started or drag-delta hooks.
            if (IsMultiTouchEnabled || _firstMouseDownId == e.Id)
            {
                Paint.PaintAggregateExceptionBuilder.DoActionsWithException("Mode.OnDeviceMove 或 Mode.OnElementDragStarted 或 Mode.OnElementDragDelta 发生异常，异常的详细信息如下：",
                    () =>
                        {
                            this.OnDeviceMove(e);
                        },
                    () =>
                        {
                            if (!_isActive) return;

                            if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Middle))
                            {
                                if (this._firstMouseDownId != e.Id) return;
                                this._eventConverter.Move(e.Position);
                                return;
                            }

                            if (e.Type == DeviceType.Touch)
                            {
                                if (this._firstMouseDownId != e.Id) return;
                                this._eventConverter.Move(e.Position);
                            }
                        });
            }
        }

        /// <summary>
        /// 响应设备移动（没按下，移到画板上）的事件。将移动的点转换给模式。
        /// 如果处理器依然在 Hover 状态内部，那么响应依然存活。
        /// </summary>
        /// <param name="e">附加的设备事件数据。</param>
        internal void RaiseDeviceHover(ModeInputEventArgs e)
        {
            OnDeviceHover(e);
        }

        /// <summary>
        /// 响应设备弹起的事件。将弹起的点转换给模式，关闭 GC（Gesture Capture）。
        /// 如果依然有其它设备按着，那么交互尚未完成。否则，执行交互完成的回调。
        /// </summary>
        /// <param name="e">附加的设备事件数据。</param>
        internal void RaiseDeviceUp(ModeInputEventArgs e)
        {
            if (IsInputLocked)
            {
                return;
            }

            // An up from the pen's eraser end marks the gesture as canceled, so
            // OnNormalDragCompleted raises OnElementDragCanceled instead of
            // OnElementDragCompleted.
            if (e.VirtualType == VirtualDeviceType.PenEraser)
            {
                _isCanceled = true;
            }

            _currentInputEventArgs = e;
            // Removed before the handlers run, so the completion check below sees only devices
            // that are still pressed.
            _devices.Remove(e.Id);

            if (IsMultiTouchEnabled || _firstMouseDownId == e.Id)
            {
                Paint.PaintAggregateExceptionBuilder.DoActionsWithException("Mode.OnDeviceUp 或 Mode.OnElementClicked 或 Mode.OnInputCompleted 或 Mode.OnElementDragCompleted 或 Mode.OnElementDragCanceled 发生异常，异常的详细信息如下：",
                    () =>
                        {
                            this.OnDeviceUp(e);
                        },
                    () =>
                        {
                            if (!_isActive) return;

                            if (e.Type == DeviceType.Mouse || (e.Type == DeviceType.Stylus && e.Button != DeviceButton.Middle))
                            {
                                // Only the first device's release ends tap and drag detection. The
                                // converter's Up runs after OnDeviceUp and raises any click or
                                // drag completion.
                                if (this._firstMouseDownId == e.Id)
                                {
                                    this._firstMouseDownId = 0;
                                    this._eventConverter.Up(e.Position);
                                }

                                return;
                            }

                            if (e.Type == DeviceType.Touch)
                            {
                                if (this._firstMouseDownId == e.Id)
                                {
                                    this._firstMouseDownId = 0;
                                    this._eventConverter.Up(e.Position);
                                }
                            }
                        },

                    () =>
                        {
                            // Runs last, so OnInputCompleted follows OnDeviceUp and any click or
                            // drag-completed hook; while other fingers remain down it waits for
                            // the last one.
                            if (!_devices.Any())
                            {
                                this.OnInputCompleted(e);
                                // Reset only once every device has lifted, so an eraser up while
                                // other devices are still pressed still cancels the first device's
                                // later drag completion.
                                this._isCanceled = false;
                            }
                        });
            }
            else if (!_devices.Any())
            {
                // With multi-touch off, a non-first device that lifts last still completes the
                // interaction, even though OnDeviceUp is not called for it.
                this.OnInputCompleted(e);
                this._isCanceled = false;
            }
        }

        internal virtual void SwitchOn()
        {
            // Without a slide nothing is wired and the processor stays inactive.
            if (CurrentSlide == null) return;
            _dragTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => CurrentSlide.Settings().DragTolerance);
            _hitTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => CurrentSlide.Settings().HitTestTolerance);

            CurrentSlide.KeyDown += CurrentSlide_KeyDown;

            try
            {
                // The finally block marks the processor active even when OnSwitchOn throws; the
                // exception still propagates.
                OnSwitchOn();
            }
            finally
            {
                _isActive = true;
            }
        }

        internal virtual void SwitchOff()
        {
            if (CurrentSlide == null) return;
            // Kept so the KeyDown handler is removed from the same slide instance it was attached
            // to.
            var oldSlide = CurrentSlide;
            // Cleared before OnSwitchOff, so no device event feeds the converter during or after
            // teardown.
            this._isActive = false;

            try
            {
                OnSwitchOff();
            }
            finally
            {
                this._dragTolerance = null;
                this._hitTolerance = null;
                // Forgetting pressed devices means the first press after the next SwitchOn starts
                // a fresh interaction.
                this._devices.Clear();
                oldSlide.KeyDown -= this.CurrentSlide_KeyDown;
            }
        }

        /// <summary>
        /// 获取当前的设备数目。
        /// </summary>
        protected int GetDeviceCount()
        {
            return _devices.Count;
        }

        /// <summary>
        /// 获取内部主要设备的 Id。
        /// 没有按下的设备时为空。
        /// </summary>
        protected internal int? GetMainDeviceId()
        {
            if (_devices.Any())
            {
                // Returns the first key in the dictionary's enumeration order.
                return _devices.First().Key;
            }

            return null;
        }

        /// <summary>
        /// 获取是否包含指定设备。
        /// </summary>
        protected bool ContainsDevice(int id)
        {
            return _devices.ContainsKey(id);
        }

        /// <summary>
        /// 获取此交互器当前处理的幻灯片。
        /// </summary>
        public Slide CurrentSlide { get; internal set; }

        /// <summary>
        /// 获取是否正在参与交互。
        /// </summary>
        protected bool IsOperating => this._devices.Count > 0;

        /// <summary>
        /// 获取本输入处理器正在参与交互的持续时间。注意Mode结束交互时，Duration丢失。
        /// </summary>
        protected TimeSpan OperatingDuration => IsOperating ? DateTime.Now - this._inputStartedTime : TimeSpan.Zero;

        /// <summary>
        /// 获取当前处理器的承载的画板。
        /// </summary>
        [CanBeNull]
        internal Board GetBoard()
        {
            // Null when there is no slide or when its parent is not a Board.
            return CurrentSlide?.Parent as Board;
        }

        /// <summary>
        /// 指示是否接收并处理的多点触控。默认是 <c>true</c>。若启用多点触控支持，则模式的交互接口将会多次触发。
        /// </summary>
        public bool IsMultiTouchEnabled
        {
            get { return _isMultiTouchEnabled; }
            protected set
            {
                if (this._isActive)
                {
                    throw new InvalidOperationException("不能在InputProcesser被SwitchOn时设置此属性。");
                }

                this._isMultiTouchEnabled = value;
            }
        }

        #region 子类实现

        /// <summary>
        /// 当设备被按下时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 通常情况下，
        /// 绘制模式将设备的按下作为新图元的起点。
        /// 图元操作模式判断设备按下时鼠标是否在目标元素上，若在目标上则激活之。
        /// </remarks>
        protected virtual void OnDeviceDown(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 当设备 (弹笔或鼠标) 移动时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 只在设备已按下时被触发。
        /// 若在设备按下时从未移动，则交互完成时认定为轻击事件。
        /// 通常情况下，
        /// 绘制模式在此时为新图元添加几何点。
        /// 图元操作模式在此时判断图元是否越界或与其它图元碰撞。
        /// </remarks>
        protected virtual void OnDeviceMove(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 当设备 (鼠标) 悬停时触发 。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 只在设备未按下、但将设备移动到画板上时被触发。
        /// 通常情况下，
        /// 鼠标移出画板后将定格最后停留位置，由后继的手势处理；
        /// 不支持弹笔的悬停操作。
        /// </remarks>
        protected virtual void OnDeviceHover(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 当设备 (弹笔或鼠标) 弹起时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 只在设备已按下时被触发。
        /// 鼠标移出画板后将定格最后停留位置即为弹起点。
        /// 通常情况下，
        /// 绘制模式将弹起作为将新图元加入到画板的操作。
        /// 图元操作模式则停止拖动目标图元。
        /// </remarks>
        protected virtual void OnDeviceUp(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 交互开始。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 当设备按下时触发 
        /// <see cref="OnDeviceDown(Sytazo.Paint.ModeInputEventArgs)"/> 事件后考察
        /// 依然活动着的处理器时，此回调被触发一次。
        /// 因此，此回调触发时，只代表依然活动着的处理器本次交互已经开始。
        /// </remarks>
        protected virtual void OnInputStarting(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 交互结束。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        /// <remarks>
        /// 当设备弹起时触发 
        /// <see cref="OnDeviceUp(Sytazo.Paint.ModeInputEventArgs)"/> 事件后考察 
        /// 依然活动着的处理器都结束完毕后，此回调被触发一次。
        /// 因此，此回调触发时，代表此处理器及所有活动处理器本次交互已经完成。
        /// </remarks>
        protected virtual void OnInputCompleted(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 当光标在元素上按下，移动距离小于拖动敏感度
        /// 然后弹起时的回调。点击位置位于元素上，
        /// 或在未选中的元素上按住Ctrl或Shift键点击均为此回调。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        protected virtual void OnElementClicked(ModeInputEventArgs e)
        {

        }

        /// <summary>
        /// 当按下并拖动的距离超出拖动敏感度范围时触发此回调。
        /// </summary>
        /// <param name="e">设备输入拖动事件数据。</param>
        protected virtual void OnElementDragStarted(ModeInputDragEventArgs e)
        {

        }

        /// <summary>
        /// 拖动中时持续触发此回调。
        /// </summary>
        /// <param name="e">设备输入拖动事件数据。</param>
        protected virtual void OnElementDragDelta(ModeInputDragEventArgs e)
        {

        }

        /// <summary>
        /// 正常弹起时触发此事件。
        /// </summary>
        /// <param name="e">设备输入拖动事件数据。</param>
        protected virtual void OnElementDragCompleted(ModeInputDragEventArgs e)
        {

        }

        /// <summary>
        /// 在笔头拖动过程中接触到了笔橡皮擦弹起时触发此回调。
        /// </summary>
        /// <param name="e">设备拖动输入事件数据。</param>
        protected virtual void OnElementDragCanceled(ModeInputDragEventArgs e)
        {

        }

        /// <summary>
        /// 切换到某个模式的时候被调用。
        /// </summary>
        protected virtual void OnSwitchOn()
        {

        }

        /// <summary>
        /// 从某个模式切换到另外一个模式的时候被调用。
        /// </summary>
        protected virtual void OnSwitchOff()
        {

        }

        #endregion 子类实现

        #region 重要事件

        private void CurrentSlide_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape with no modifier keys releases mouse and stylus capture.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                Mouse.Capture(null);
                Stylus.Capture(null);
            }
        }

        private void OnNormalTap(Point originPoint, Point currentPoint)
        {
            // Dropped while inputs are locked, including a lock set by a handler during the same
            // device event.
            if (IsInputLocked)
            {
                return;
            }

            // Builds the click arguments from the latest device event, because the converter
            // supplies only points.
            OnElementClicked(ModeInputEventArgs.FromDeviceInput(_currentInputEventArgs));
        }

        private void OnNormalDragStarted(Point originPoint, Point currentPoint,
    Vector offsetToOrigin, Vector offsetToLast)
        {
            if (IsInputLocked)
            {
                return;
            }

            OnElementDragStarted(
                ModeInputDragEventArgs.FromDeviceInput(_currentInputEventArgs,
                originPoint, currentPoint, offsetToOrigin, offsetToLast));
        }

        private void OnNormalDragDelta(Point originPoint, Point currentPoint,
Vector offsetToOrigin, Vector offsetToLast)
        {
            if (IsInputLocked)
            {
                return;
            }

            OnElementDragDelta(
                ModeInputDragEventArgs.FromDeviceInput(_currentInputEventArgs,
                    originPoint, currentPoint, offsetToOrigin, offsetToLast));
        }

        private void OnNormalDragCompleted(Point originPoint, Point currentPoint,
Vector offsetToOrigin, Vector offsetToLast)
        {
            if (IsInputLocked)
            {
                return;
            }

            var args = ModeInputDragEventArgs.FromDeviceInput(_currentInputEventArgs,
                originPoint, currentPoint, offsetToOrigin, offsetToLast);

            // Cancel and complete are exclusive; the choice depends on whether a pen-eraser up was
            // seen during this interaction.
            if (_isCanceled)
            {
                OnElementDragCanceled(args);
            }
            else
            {
                OnElementDragCompleted(args);
            }
        }
        #endregion 重要事件

        /// <summary>
        /// 按给定的设备类型返回一个命中判定的偏差阈值。
        /// 偏差根据 <see cref="CurrentSlide"/> 的设置而来。
        /// </summary>
        protected double GetAllowance(DeviceType type, DeviceInputDoubleDifferentialValue allowance = null)
        {
            // An explicit allowance wins; otherwise the slide's hit tolerance is used. When
            // neither is available, as before SwitchOn, the result is 1.0, and a device type other
            // than mouse, touch or stylus gives 0.
            var a = allowance ?? _hitTolerance?.Value;
            if (a == null) return 1.0;
            switch (type)
            {
                case DeviceType.Mouse:
                    return a.Mouse;
                case DeviceType.Touch:
                    return a.Touch;
                case DeviceType.Stylus:
                    return a.Stylus;
                default:
                    return 0;
            }
        }

        #region 属性


        /// <summary>
        /// 指示当前 Shift 键是否被按下。
        /// </summary>
        protected static bool WithShift
        {
            get
            {
                // Reads the keyboard state at the moment of the call, not at the time the device
                // was pressed.
                return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
            }
        }

        /// <summary>
        /// 指示当前 Ctrl 键是否被按下。
        /// </summary>
        protected static bool WithCtrl
        {
            get
            {
                return Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            }
        }

        /// <summary>
        /// 指示当前 Alt 键是否被按下。
        /// </summary>
        protected static bool WithAlt
        {
            get
            {
                return Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
            }
        }

        /// <summary>
        /// 获取或设置是否锁定所有处理器的输入。
        /// </summary>
        public static bool IsInputLocked { get; set; }

        #endregion 属性
    }
}
