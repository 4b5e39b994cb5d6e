/*
 * Switches the board into an eraser mode when an input device shows an eraser gesture, and back
 * out once erasing completes. On down or move, if the filter may activate and EraserGestureHelper
 * recognises the gesture, the touched element is remembered and the target mode activated. While
 * that mode runs, the element's CanRespondProperty is set to false. The ErasingCompleted handler
 * clears that value and deactivates the mode.
 */
using System;
using Sytazo.IO;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 橡皮擦手势过滤器。
    /// </summary>
    public class EraserGestureFilter : ActiveModeFilter
    {
        /// <summary>橡皮擦手势过滤器。</summary>
        public EraserGestureFilter()
        {
            SetPriority(100);
            EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(700);
        }

        /// <summary>当设备按下。</summary>
        /// <param name="e">设备事件参数接口。</param>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Activation needs both the base filter's permission and a recognised gesture; the
            // base handler runs either way.
            if (CanBeActivated() && EraserGestureHelper.IsEraserGestrue(e, CurrentSlide))
            {
                _element = e.Element;
                ActivateTargetMode();
            }
            base.OnDeviceDown(e);
        }

        /// <summary>当设备移动。</summary>
        /// <param name="e">设备事件参数接口。</param>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // Checked on every move as well, so a gesture recognised after the first contact still
            // activates the mode.
            if (CanBeActivated() && EraserGestureHelper.IsEraserGestrue(e, CurrentSlide))
            {
                _element = e.Element;
                ActivateTargetMode();
            }
            base.OnDeviceMove(e);
        }

        /// <summary>激活目标模式。</summary>
        protected override void ActivateTargetMode()
        {
            //进入橡皮擦模式前解除ink元素的focus状态
            CurrentSlide?.Unselect();

            base.ActivateTargetMode();

            // 在本过滤器获取块筛选输入源后，屏蔽其它模块对块的筛选输入
            _element?.SetValue(DeviceInputSource.CanRespondProperty, false);

            // Only an EraserMode raises ErasingCompleted; a different mode from a board factory is
            // not deactivated by this filter.
            var eraserMode = ActiveModeController.ActiveMode as EraserMode;
            if (eraserMode != null)
            {
                eraserMode.ErasingCompleted += ErasingStratergyOnErasingCompleted;
            }
        }

        private void ErasingStratergyOnErasingCompleted(object sender, EventArgs eventArgs)
        {
            // 清除筛选器，恢复其他筛选器的筛选输入源。
            _element?.ClearValue(DeviceInputSource.CanRespondProperty);

            //擦除完成后退出橡皮擦模式
            DeactivateTargetMode();
        }

        /// <summary>获取目标模式。</summary>
        /// <returns>返回目标模式。</returns>
        protected override Mode GetTargetMode()
        {
            // Board settings may supply a factory; with no board, no settings or no factory, a
            // default EraserMode is used.
            var board = GetBoard();
            //根据橡皮擦配置创建目标模式
            var createEraserMode = board == null
                ? null
                : BoardAttachedSettingsUtil.Settings<EraserGestureSettings>(board)?.OnCreateEraserMode;
            if (createEraserMode != null)
            {
                return createEraserMode();
            }
            return new EraserMode();
        }

        /// <summary>
        /// Element from the event that triggered activation; null-checked before each use.
        /// </summary>
        private Element _element;
    }
}
