/*
 * Switches the ActiveModeController to a mode the filter builds itself while its own input is in
 * progress, and later gives that mode back. A subclass supplies the mode through GetTargetMode,
 * tests CanBeActivated during input, then calls ActivateTargetMode and later DeactivateTargetMode.
 * IsActive reports whether the controller still holds the very instance this filter set.
 * SmartPenSelectionButtonFilter uses this to enter SelectionMode when pen or eraser input starts
 * while the smart pen's square button is pressed.
 */
using System;
using System.Windows;
using Sytazo.Windows.Threading;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint
{
    /// <summary>
    /// 激活指定模式 <see cref="Mode"/> 的过滤器，当实现了该过滤器的模式开始工作时将激活预先指定的模式。
    /// </summary>
    public abstract class ActiveModeFilter : Filter
    {
        /// <summary>
        /// 获取指定目标模式，当被激活时实际激活的模式为参数指定的模式
        /// </summary>
        /// <returns>目标模式</returns>
        protected abstract Mode GetTargetMode();

        private WeakReference<Mode> _activeMode;

        protected bool IsActive
        {
            get
            {
                if (_activeMode == null)
                {
                    return false;
                }

                if (ActiveModeController.ActiveMode == null)
                {
                    return false;
                }

                return _activeMode.TryGetTarget(out var mode) && ActiveModeController.ActiveMode == mode;
            }
        }

        public TimeSpan? EnablingDurationFromInputStarting { get; set; }

        protected virtual void ActivateTargetMode()
        {
            var targetMode = GetTargetMode();
            ActiveModeController.SetActiveMode(targetMode);
            _activeMode = new WeakReference<Mode>(targetMode);
        }

        protected virtual void DeactivateTargetMode()
        {
            ActiveModeController.InvalidateActiveMode();
            _activeMode = null;
        }

        /// <summary>
        /// 判断当前状态，如果该值为 <see langword="true"/> 则激活目标模式
        /// </summary>
        /// <returns>判断结果</returns>
        protected bool CanBeActivated()
        {
            // All four conditions must hold: this filter has not already activated its mode, no
            // other mode is active at the controller, the OnCanBeActivated predicate agrees (a
            // null predicate counts as yes), and the input is still inside the enabling window.
            return !this.IsActive
                && ActiveModeController.ActiveMode == null
                && this.GetOnCanBeActivatedDelegateResult()
                && this.IsInEnablingDuration();
        }

        private bool IsInEnablingDuration()
        {
            if (!this.IsOperating)
            {
                return false;
            }

            if (!this.EnablingDurationFromInputStarting.HasValue)
            {
                return true;
            }

            // The comparison is strict. With a limit of 300 ms, input that has run for 250 ms
            // passes and input at 300 ms does not. A null limit means no time limit, and when no
            // operation is in progress the check always fails.
            return this.OperatingDuration < this.EnablingDurationFromInputStarting.Value;
        }

        /// <summary>
        /// 用于在 <see cref="CanBeActivated"/> 中判断是否想要取消或激活模式
        /// </summary>
        internal Predicate<ActiveModeFilter> OnCanBeActivated { get; set; }

        protected bool GetOnCanBeActivatedDelegateResult()
        {
            var action = OnCanBeActivated;
            return action == null || action(this);
        }
    }

    internal class SmartPenSelectionButtonFilter : ActiveModeFilter
    {
        public SmartPenSelectionButtonFilter()
        {
            // Only pen or eraser input can hand over to selection.
            OnCanBeActivated = filter => CurrentMode is PenMode || CurrentMode is EraserMode;
        }
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (CanBeActivated() && IsSquareButtonPressed())
            {
                ActivateTargetMode();
            }
            base.OnDeviceDown(e);
        }

        protected override void OnWholeProgressCompleted()
        {
            if (IsActive)
            {
                // Deactivation runs only if the controller still holds this filter's mode, and it
                // is queued through DispatcherTask instead of running inline.
                DispatcherTask.Start(DeactivateTargetMode);
            }
        }

        protected override Mode GetTargetMode()
        {
            // A fresh instance is built on each call, so IsActive matches exactly the mode this
            // filter created.
            return new SelectionMode();
        }


        private bool IsSquareButtonPressed()
        {
            if (SmartPen.IsSquareButtonPressed)
                return true;
            return false;
        }
    }
}
