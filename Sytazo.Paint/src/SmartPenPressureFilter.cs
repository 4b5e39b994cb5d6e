/*
 * Temporarily switches the board to SoftPenMode while a smart pen tip is pressed. This can only
 * happen when the current mode allows it, which at first means selection or eraser mode.
 * Activation marks the element under the pen so it does not respond to input, and it also clears
 * the selection. When a whole input completes, a 250 ms dispatcher task is restarted, and it calls
 * DeactivateTargetMode. Further pen presses stop that task, so continued writing keeps the pen
 * mode. _pointerElement links activation to cleanup: the CanRespond value set on it is cleared on
 * completion or deactivation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Inks.Hardware.SmartPen;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;
using static Sytazo.Paint.Inks.Hardware.EmrPenManager;

namespace Sytazo.Paint
{
    /// <summary>
    /// 过滤器。不使用涂写模式时，能拦截涂写事件。
    /// </summary>
    public class SmartPenPressureFilter
        : ActiveModeFilter,
            IAttachedSetting<SmartPenSettings>
    {
        /// <summary>
        /// A delayed switch back to the previous mode.
        /// </summary>
        private readonly DispatcherTask _inputCompletedTask;

        private const int SelectionCompletedTaskFrequencyInMilliseconds = 250;

        /// <summary>
        /// 创建一个新的实例。
        /// </summary>
        public SmartPenPressureFilter()
        {
            // This condition only applies until OnSwitchOn replaces it with the settings-based
            // check.
            OnCanBeActivated = filter => CurrentMode is SelectionMode || CurrentMode is EraserMode;
            _inputCompletedTask = new DispatcherTask(SelectionCompletedTaskFrequencyInMilliseconds, DeactivateTargetMode);
        }

        // 判断开启
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public override bool IsEnabled
        {
            get { return Settings.IsEnabled; }
            set { Settings.IsEnabled = value; }
        }

        /// <summary>
        /// 获取模式切换过滤器的配置。
        /// </summary>
        public SmartPenSettings Settings => GetSetting<SmartPenSettings>();

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnSwitchOn()
        {
            var board = GetBoard();
            // The window source is supplied as a delegate, so it is resolved from the board when
            // SmartPen asks for it.
            SmartPen.Enable(() => (HwndSource)PresentationSource.FromVisual(board));
            OnCanBeActivated = ModetoFilterCanBeActivated(delegate { return this.Settings.OnCanWrite; });
            base.OnSwitchOn();
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // The first pen input seen while EMR is enabled but not yet marked connected reports
            // the connection.
            if (SmartPen.IsEmrEnabled && !SmartPen.IsEmrPenConnected && IsPen(e.OriginEventArgs)) {
                SmartPen.OnEmrPenConnected();
            }

            // Mouse input never activates the pen mode.
            if (e.Type != DeviceType.Mouse && CanBeActivated()) {
                if (IsPenPressed(e)) {
                    _pointerElement = e.Element;
                    ActivateTargetMode();
                }
            }
            base.OnDeviceDown(e);
        }

        Element _pointerElement = null;

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (e.Type != DeviceType.Mouse && CanBeActivated() && IsPenPressed(e)) {
                _pointerElement = e.Element;
                ActivateTargetMode();
            }
            else if (IsActive && IsPenPressed(e)) {
                // If the pen keeps writing while the mode is already active, the pending switch
                // back is cancelled.
                _inputCompletedTask.Stop();
            }
            base.OnDeviceMove(e);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnWholeProgressCompleted()
        {
            if (IsActive) {
                _pointerElement?.ClearValue(DeviceInputSource.CanRespondProperty);
                // Each completed input restarts the 250 ms wait. The mode switches back only after
                // 250 ms with no new activating press.
                _inputCompletedTask.Restart();
            }
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void ActivateTargetMode()
        {
            // Stopping the task first keeps an earlier pending deactivation from firing while the
            // new stroke is under way.
            _inputCompletedTask.Stop();

            //小触控笔擦除不响应元素时记录一个临时值用于清理
            _pointerElement?.SetValue(DeviceInputSource.CanRespondProperty, false);

            // 这里调用基类的方法
            base.ActivateTargetMode();
            CurrentSlide?.Unselect();
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void DeactivateTargetMode()
        {
            // The element's value is cleared only while the filter is active. When inactive,
            // nothing was set by this filter.
            if (IsActive) {
                _pointerElement?.ClearValue(DeviceInputSource.CanRespondProperty);
            }

            base.DeactivateTargetMode();
        }
        

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override Mode GetTargetMode()
        {
            // A new mode is built on each activation, with inserting not delayed and no minimum
            // drawing time.
            return new SoftPenMode { DelayInserting = false, MinDrawingTimeInMilliseconds = 0 };
        }

        private bool IsPenPressed(DeviceInputEventArgs e)
        {
            // The pen counts as pressed either through the EMR tip check or whenever SmartPen
            // reports any non-null pressure.
            if (IsEmrPenTipPressed(e) || IsNormalPenTipPressed()) {
                return true;
            }
            return false;
        }

        private bool IsEmrSeletionPressed(DeviceInputEventArgs e)
        {
            return (e.OriginEventArgs is StylusEventArgs args) && IsSelectedButtonPressed(args);
        }

        private bool IsEmrPenTipPressed(DeviceInputEventArgs e)
        {
            // The EMR tip counts only when the pen is writable, the input comes from a pen, and
            // the selection button is not held. Holding that button therefore does not switch to
            // writing.
            return SmartPen.IsEmrPenWritable && IsPen(e.OriginEventArgs) && IsEmrSeletionPressed(e) == false;
        }

        private bool IsNormalPenTipPressed()
        {
            return SmartPen.Pressure != null;
        }
    }
}
