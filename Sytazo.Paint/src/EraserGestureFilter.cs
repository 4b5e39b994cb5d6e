/*
 * Watches device down and move input. When the settings allow it and EraserGestureHelper
 * recognises an eraser gesture on the current slide, it switches the board to an eraser mode for
 * that gesture. On activation it clears the selection and sets CanRespondProperty to false on the
 * slide. It also subscribes to the eraser mode's ErasingCompleted event, which clears that value
 * and deactivates the mode again. The target mode comes from a factory in the board settings, or
 * defaults to a plain EraserMode.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 过滤器。不使用涂写模式时，能拦截涂写事件。
    /// </summary>
    public class EraserGestureFilter
        : ActiveModeFilter,
            IAttachedSetting<EraserGestureSettings>
    {
        /// <summary>
        /// 创建一个新的实例。
        /// </summary>
        public EraserGestureFilter()
        {
            // These constructor values are defaults only. OnSwitchOn replaces the duration with
            // the value from the settings.
            SetPriority(100);
            EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(200);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnSwitchOn()
        {
            EnablingDurationFromInputStarting = this.Settings.CloseDurationFromInputStarting;
            // Whether the filter may activate is read from Settings.OnCanErase each time, so later
            // settings changes take effect.
            OnCanBeActivated = ModetoFilterCanBeActivated(delegate { return this.Settings.OnCanErase; });

            base.OnSwitchOn();
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Both down and move events run the check, so a gesture that is recognised only after
            // the contact starts moving still switches modes.
            if (CanBeActivated() && EraserGestureHelper.IsEraserGesture(e, CurrentSlide)) {
                ActivateTargetMode();
            }
            base.OnDeviceDown(e);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (CanBeActivated() && EraserGestureHelper.IsEraserGesture(e, CurrentSlide)) {
                ActivateTargetMode();
            }
            base.OnDeviceMove(e);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void ActivateTargetMode()
        {
            // 擦除响应前存覆盖了 Element 的点被选择后如果未取消会参与擦除，导致覆盖的元素如果此时正在进行擦除，会传递到元素上来，导致误伤
            CurrentSlide?.Unselect();
            // 此时需要停止面板内的点击事件响应
            base.ActivateTargetMode();
            (CurrentSlide as DependencyObject)?.SetValue(DeviceInputSource.CanRespondProperty, false);
            //这里防止其他点击
            if (ActiveModeController.ActiveMode is EraserMode mode){
                // Removing the handler before adding it keeps a single subscription when the same
                // mode instance is activated more than once.
                mode.ErasingCompleted -= ErasingStratergyOnErasingCompleted;
                mode.ErasingCompleted += ErasingStratergyOnErasingCompleted;
            }

        }
        private void ErasingStratergyOnErasingCompleted(object sender, EventArgs eventArgs)
        {
            // 解除擦除动作不能响应
            (CurrentSlide as DependencyObject)?.ClearValue(DeviceInputSource.CanRespondProperty);
            // The slide's value is cleared before deactivation, so the slide responds to input
            // again once the previous mode is back.
            DeactivateTargetMode();
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override Mode GetTargetMode()
        {
            Board board = GetBoard();
            // A missing settings object or factory falls back to a new EraserMode. A factory that
            // returns null throws InvalidOperationException.
            return (board?.GetSettings<EraserGestureSettings>()?.OnCreateEraserMode
                ?? (() => new EraserMode()))() ?? throw new InvalidOperationException("不能返回空的 ActiveMode。");
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public override bool IsEnabled
        {
            // The enabled flag is stored in the settings, not in the filter.
            get { return Settings.IsEnabled; }
            set { Settings.IsEnabled = value; }
        }

        /// <summary>
        /// 获取模式切换过滤器的配置。
        /// </summary>
        public EraserGestureSettings Settings => GetSetting<EraserGestureSettings>();
    }
}
