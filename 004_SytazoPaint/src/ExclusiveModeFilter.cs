/*
 * Switches input into a private ExclusiveMode when it starts on an element marked with the
 * inheritable IsExclusiveMode attached property. OnInputStarting records that the hit element is
 * exclusive and activates the mode. Device down and move activate it again while that flag is set,
 * through the OnCanBeActivated delegate. When the whole input completes, the flag is cleared and
 * the mode is deactivated if it is still active.
 */
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一个过滤器，指示元素互斥情况
    /// </summary>
    /// <remarks >使用此过滤器，被互斥的元素不能进行 <see cref="Mode.IsElementInteractionEnabled"/> 模式之外的操作</remarks>
    public class ExclusiveModeFilter : ActiveModeFilter
    {
        public ExclusiveModeFilter()
        {
            SetPriority(10);
            // CanBeActivated reads the flag of the filter instance passed in, so it is true only
            // after an exclusive element was hit.
            OnCanBeActivated = filter => ((ExclusiveModeFilter)filter)._isElementExclusive;
        }

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            //如果不允许元素交互，则跳过
            if (CurrentMode?.IsElementInteractionEnabled == false)
            {
                return;
            }

            var source = e.HittedSource;
            if (source != null)
            {
                //如果开启了元素互斥
                if (GetIsExclusiveMode(source))
                {
                    _isElementExclusive = true;
                    ActivateTargetMode();
                }
            }
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (CanBeActivated())
            {
                ActivateTargetMode();
            }
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (CanBeActivated())
            {
                ActivateTargetMode();
            }
        }

        protected override void OnWholeProgressCompleted()
        {
            // Cleared first so that later down or move events do not activate the mode again.
            _isElementExclusive = false;

            // Deactivates only if this mode is still the active one, so a mode set by something
            // else is left in place.
            if (ActiveModeController.ActiveMode == ExclusiveMode.Instance)
            {
                DeactivateTargetMode();
            }
        }

        /// <summary>
        /// 被附加的依赖属性，指示是否激活互斥
        /// </summary>
        public static readonly DependencyProperty IsExclusiveModeProperty =
            DependencyProperty.RegisterAttached("IsExclusiveMode", typeof(bool), typeof(ExclusiveModeFilter),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetIsExclusiveMode(DependencyObject element, bool value)
        {
            element.SetValue(IsExclusiveModeProperty, value);
        }

        public static bool GetIsExclusiveMode(DependencyObject element)
        {
            return (bool)element.GetValue(IsExclusiveModeProperty);
        }

        /// <summary>
        /// 获取过滤器对应的模式
        /// </summary>
        /// <returns></returns>
        protected override Mode GetTargetMode()
        {
            return ExclusiveMode.Instance;
        }

        /// <summary>
        /// 表示过滤器对应的模式
        /// </summary>
        /// <remarks>在此模式下，将不允许用户操作除了 <see cref="Mode.IsElementInteractionEnabled"/> 之外的任何元素</remarks>
        private class ExclusiveMode : Mode
        {
            public ExclusiveMode() { }

            /// <summary>
            /// One shared instance, so the active-mode check compares by reference.
            /// </summary>
            internal static ExclusiveMode Instance { get; } = new ExclusiveMode();
        }

        //指示当前元素是否为互斥元素
        private bool _isElementExclusive;
    }
}
