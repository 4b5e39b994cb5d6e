/*
 * Base filter for click-driven modes that can switch themselves off by pinning the mode controller
 * to a private do-nothing mode. It also offers helpers that hit-test and click interactive buttons
 * on a slide.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.ComponentModel;
using System.Windows;

namespace Sytazo.Paint
{
    public abstract class ClickModeFilter : Filter
    {
        /// <summary>
        ///     某个模式适配器可以控制当前模式的是否生效。通过设置此状态位可以简化模式切换。
        /// </summary>
        [DefaultValue(true)]
        protected bool IsCurrentModeEnabled
        {
            get { return _isCurrentModeEnabled; }
            set
            {
                // Assigning the current value again is ignored, so the controller is only touched
                // on a real change.
                if (_isCurrentModeEnabled == value)
                    return;
                _isCurrentModeEnabled = value;
                // Re-enabling lets the controller recompute the active mode. Disabling pins it to
                // the private NothingMode instance, which adds no behavior of its own.
                if (value)
                {
                    ActiveModeController.InvalidateActiveMode();
                }
                else
                {
                    ActiveModeController.SetActiveMode(_mode);
                }
            }
        }

        /// <summary>
        /// The nullable result passes through whatever ElementHitTester reports for the current
        /// slide at Normal level.
        /// </summary>
        protected bool? IsElementInteractionEnabled => ElementHitTester.IsHitTestVisible(CurrentSlide, ElementHitTestLevel.Normal);

        /// <summary>
        ///     为指定的幻灯片碰撞指定的点确定交互按钮。
        /// </summary>
        /// <param name="slide">将执行击中测试的幻灯片或笔迹。</param>
        /// <param name="hitPoint">要对幻灯片元素执行击中测试的 <see cref="Point"/>。</param>
        /// <param name="level">执行击中测试操作的类型。</param>
        /// <returns>如果存在碰撞按钮，则返回一个碰撞后的按钮。否则返回 <c>null</c>。</returns>
        [Pure, CanBeNull]
        protected static InteractiveButton HitInteractiveButton([NotNull] Slide slide, Point hitPoint, ElementHitTestLevel level = ElementHitTestLevel.Normal)
        {
            return ElementHitTester.HitInteractiveButton(slide, hitPoint, level);
        }

        /// <summary>
        ///     执行一个按钮碰撞按钮点击操作。
        /// </summary>
        /// <param name="button">要执行操作的按钮。</param>
        protected void PerformClick([NotNull] InteractiveButton button)
        {
            // A null button throws ArgumentNullException before anything is clicked.
            if (button == null)
                throw new ArgumentNullException(nameof(button));
            button.PerformClick();
        }

        /// <summary>
        /// Starts as true, matching the DefaultValue attribute on IsCurrentModeEnabled.
        /// </summary>
        private bool _isCurrentModeEnabled = true;
        private readonly Mode _mode = NothingMode.Instance;

        /// <summary>
        ///     表示什么都不做的模式。
        /// </summary>
        private class NothingMode : Mode
        {
            /// <summary>
            ///     获取 <see cref="NothingMode"/> 的实例。
            /// </summary>
            internal static NothingMode Instance { get; } = new NothingMode();
        }

    }
}
