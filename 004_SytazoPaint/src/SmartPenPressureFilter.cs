/*
 * Switches the board into a soft-pen mode while a smart pen reports pressure and the current mode
 * is selection or eraser. It switches back 250 ms after the input completes. Activation stops any
 * pending reset and clears the slide's selection. Movement while active with pressure cancels the
 * reset.
 */
using System;
using Sytazo.Paint.Inks;
using Sytazo.Windows;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    //工作模式过滤器，主要用于根据智能笔的压力值切换为不同的工作模式
    class SmartPenPressureFilter : ActiveModeFilter
    {
        //压感延时归位任务
        private readonly DispatcherTask _resetTask;

        //压感延时归位时间
        private const int ResetDelayInMilliseconds = 250;

        /// <summary>
        /// 重置工作模式过滤器，主要用于智能笔压力值的变更触发屏幕写板的工作模式切换
        /// </summary>
        public SmartPenPressureFilter()
        {
            OnCanBeActivated = (filter) => CurrentMode is SelectionMode || CurrentMode is EraserMode;
            _resetTask = new DispatcherTask(ResetDelayInMilliseconds,DeactivateTargetMode);
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Only input whose device type is not SmartPen triggers activation here, and only
            // while the pen reports a pressure value.
            if (e.Type != Windows.Input.DeviceType.SmartPen && CanBeActivated() && IsPenTipPressed())
            {
               ActivateTargetMode();
            }
            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (e.Type != Windows.Input.DeviceType.SmartPen && CanBeActivated() && IsPenTipPressed())
            {
                ActivateTargetMode();
            }
            else if (IsActive && IsPenTipPressed())
            {
                _resetTask.Stop();
            }
            base.OnDeviceMove(e);
        }

        protected override void OnWholeProgressCompleted()
        {
            if (IsActive)
            {
                //进行压感延时归位
                _resetTask.Restart();
            }          
        }

        protected override void ActivateTargetMode()
        {
            _resetTask.Stop();
            base.ActivateTargetMode();
            var activatedSlideWrapper = CurrentSlide;
            activatedSlideWrapper?.Unselect();
        }

        protected override Mode GetTargetMode()
        {
            // A new mode instance is built on each call, with inserting not delayed and no minimum
            // drawing time.
            return new SoftPenMode()
            {
                DelayInserting = false,
                MinDrawingTimeInMilliseconds = 0,
            };
        }

        /// <summary>
        /// 智能笔是否有压感值
        /// </summary>
        private bool IsPenTipPressed()
        {
            // Only a null pressure counts as not pressed; the amount itself is not checked.
            if (SmartPen.Pressure != null)
            {
                return true;
            }
            return false;
        }
    }
}
