/*
 * A filter that switches the board into one shared do-nothing mode while a continuous input runs
 * over an element marked with the inherited IsExclusiveMode attached property. At input start it
 * checks for that mark and sets a flag. That flag is also what OnCanBeActivated returns, so down
 * and move events in the same input can activate the mode through CanBeActivated. When all input
 * ends, the flag is cleared and the mode is released only if it is still the active one.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 将当前的 <see cref="Mode"/> 转换为 <see cref="ExclusiveModeFilter.ExclusiveMode"/> 的 <see cref="ActiveModeFilter"/>。
    /// </summary>
    public class ExclusiveModeFilter : ActiveModeFilter
    {
        /// <summary>
        /// 提供 <see cref="ExclusiveModeFilter"/> 的排他 <see cref="Mode"/> 的类。
        /// </summary>
        private class ExclusiveMode : Mode
        {
            private static readonly ExclusiveMode _instance = new ExclusiveMode();
            /// <summary>
            /// 获取此类的实例。
            /// </summary>
            internal static ExclusiveMode Instance
            {
                get { return _instance; }
            }
        }

        private bool _isActiveByIsExclusiveMode;

        /// <summary>
        /// 初始化 <see cref="ExclusiveModeFilter"/> 类的新实例。
        /// </summary>
        public ExclusiveModeFilter()
        {
            // The priority is set in the constructor, before Attach, because SetPriority is
            // refused once the filter is attached.
            SetPriority(10);
            // The cast is needed because the predicate takes the base type. With it, activation is
            // allowed only while the current input began on an exclusive element.
            OnCanBeActivated = filter => ((ExclusiveModeFilter) filter)._isActiveByIsExclusiveMode;
        }

        /// <summary>
        /// 检测连续输入的开始事件，判断事件是否发生在排它模式的容器上，并将激活标志设置为 true，此标志跟随本次连续输入始终有效
        /// </summary>
        /// <param name="e">输入事件的事件参数</param>
        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            // It stops when any mode is already active or the current mode reports element
            // interaction as disabled. A null CurrentMode makes the second test false, so the
            // check goes on.
            if (ActiveModeController.ActiveMode != null || ((IElementInteractionEnabled) CurrentMode)?.IsElementInteractionEnabled == false)
            {
                return;
            }

            DependencyObject element = e.HittedSource;
            // The property inherits down the element tree, so a hit on any descendant of a marked
            // container counts as exclusive.
            if (element == null || !GetIsExclusiveMode(element))
            {
                return;
            }

            // The flag is set before activation, so if ActivateTargetMode does nothing now, later
            // down or move events in this input can still pass CanBeActivated.
            _isActiveByIsExclusiveMode = true;
            ActivateTargetMode();
        }

        /// <summary>
        /// 检测设备按下事件，如果滤镜可以被激活则激活
        /// </summary>
        /// <param name="e">输入事件的事件参数</param>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (CanBeActivated())
            {
                ActivateTargetMode();
            }
        }

        /// <summary>
        /// 检测设备移动事件，如果滤镜可以被激活则激活
        /// </summary>
        /// <param name="e">输入事件的事件参数</param>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (CanBeActivated())
            {
                ActivateTargetMode();
            }
        }

        /// <summary>
        /// 除判断激活状态标志确定激活状态外，还需要判断知否为开启状态
        /// </summary>
        protected override void ActivateTargetMode()
        {
            // A disabled filter never changes the active mode, whether the call comes from input
            // start or from the CanBeActivated path.
            if (IsEnabled)
            {
                base.ActivateTargetMode();
            }
        }

        /// <summary>
        /// 连续输入完成事件，检测是否可以关闭控制模式为排它模式
        /// </summary>
        protected override void OnWholeProgressCompleted()
        {
            this._isActiveByIsExclusiveMode = false;
            // This is a reference check against the shared singleton, so a mode that another
            // filter set in the meantime is left active.
            if (ActiveModeController.ActiveMode == ExclusiveMode.Instance)
            {
                DeactivateTargetMode();
            }
        }

        /// <summary>
        /// 设置某个元素是否是排它模式元素。
        /// </summary>
        /// <param name="element">要设置的元素。</param>
        /// <param name="value">是否是排它模式元素。</param>
        public static void SetIsExclusiveMode(DependencyObject element, bool value)
        {
            element.SetValue(IsExclusiveModeProperty, value);
        }

        /// <summary>
        /// 获取某个元素是否是排它模式元素。
        /// </summary>
        /// <param name="element">要获取的元素。</param>
        /// <returns>指示是否是排它模式元素的值。</returns>
        public static bool GetIsExclusiveMode(DependencyObject element)
        {
            // The value is unboxed from the stored bool. Elements with nothing set, directly or by
            // inheritance, give the metadata default of false.
            return (bool) element.GetValue(IsExclusiveModeProperty);
        }

        /// <summary>
        /// 表示元素是否是排它模式元素的附加属性。
        /// </summary>
        public static readonly DependencyProperty IsExclusiveModeProperty =
            DependencyProperty.RegisterAttached("IsExclusiveMode", typeof (bool), typeof (ExclusiveModeFilter),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取要激活的排它模式。
        /// </summary>
        /// <returns></returns>
        protected override Mode GetTargetMode()
        {
            return ExclusiveMode.Instance;
        }
    }
}
