/*
 * Base for filters, which are input processors that also carry the IActiveModeFilter wiring and an
 * ordering priority. The explicit interface members forward to the public CurrentMode and
 * ActiveModeController properties. Attach and Detach bracket the period in which SetPriority is
 * refused.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 过滤器基类。
    /// </summary>
    public abstract class Filter : InputProcessor, IActiveModeFilter
    {
        private bool _canSetPriority = true;
        private int _priority;

        /// <summary>
        /// 获取当前模式。
        /// </summary>
        public Mode CurrentMode { get; internal set; }

        /// <summary>
        /// 获取或设置是否开启此过滤器。
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 获取活动模式控制器。
        /// </summary>
        public IActiveModeController ActiveModeController { get; set; }

        /// <summary>
        /// 获取当前模式。
        /// </summary>
        Mode IActiveModeFilter.CurrentMode
        {
            get { return CurrentMode; }
            set { CurrentMode = value; }
        }

        /// <summary>
        /// 获取活动模式控制器。
        /// </summary>
        IActiveModeController IActiveModeFilter.ActiveModeController
        {
            get { return ActiveModeController; }
            set { ActiveModeController = value; }
        }

        /// <summary>
        /// 引发此级联过滤器的整体交互已完成事件。
        /// </summary>
        internal void RaiseWholeProgressCompleted()
        {
            // Only forwards to the virtual hook, which does nothing unless a subclass overrides
            // it.
            OnWholeProgressCompleted();
        }

        /// <summary>
        /// 当发生级联结束后触发。这里的级联是指按下、移动（拖动）、弹起、点击都结束后的后续情况。
        /// 在此事件中，对于筛选器而言，其后续的筛选器都已执行完毕了交互逻辑（从 InputStarting 到 InputComplete）；
        /// 对于模式内部的中间件管道而言，其后续交互的筛选器/模式也都已执行完毕了交互逻辑。
        /// </summary>
        protected virtual void OnWholeProgressCompleted()
        {
        }

        #region 重写模式的方法

        /// <summary>
        /// Sealed, so filter subclasses cannot replace the base switch-on and switch-off sequence
        /// and hook in through OnSwitchOn and OnSwitchOff instead.
        /// </summary>
        internal sealed override void SwitchOn()
        {
            base.SwitchOn();
        }

        internal sealed override void SwitchOff()
        {
            base.SwitchOff();
        }

        #endregion 重写模式的方法

        #region 保证过滤器属性方法在模式被激活时不能被修改

        internal void Attach()
        {
            // From Attach until Detach, SetPriority returns false and leaves the stored priority
            // unchanged.
            _canSetPriority = false;
        }

        internal void Detach()
        {
            _canSetPriority = true;
        }

        #endregion 保证过滤器属性方法在模式被激活时不能被修改

        internal int Priority => _priority;

        /// <summary>
        /// Returns whether the value was stored; the priority is 0 until set.
        /// </summary>
        internal bool SetPriority(int priority)
        {
            if (_canSetPriority)
            {
                _priority = priority;
                return true;
            }

            return false;
        }
    }
}
