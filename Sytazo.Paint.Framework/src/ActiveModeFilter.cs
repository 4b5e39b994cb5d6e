using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 需要将 <see cref="SlideMode"/> 的状态置为另一个 <see cref="Mode"/> 的过滤器。
    /// </summary>
    public abstract class ActiveModeFilter : Filter
    {
        /// <summary>
        /// 派生的类实现这个方法来返回期望的 <see cref="Mode"/>。
        /// </summary>
        /// <returns></returns>
        protected abstract Mode GetTargetMode();

        /// <summary>
        /// 获取滤镜当前是否为活动状态。
        /// </summary>
        protected bool IsActive
        {
            get
            {
                // Null until ActivateTargetMode runs, and reset to null on deactivation.
                if (_targetMode == null)
                {
                    return false;
                }

                if (ActiveModeController.ActiveMode == null)
                {
                    return false;
                }

                // The weak reference does not keep the mode alive; if it has been collected, the
                // filter no longer counts as active even when a controller still holds some mode.
                return _targetMode.TryGetTarget(out var target)
                       && ReferenceEquals(ActiveModeController.ActiveMode, target);
            }
        }

        private WeakReference<Mode> _targetMode;
        private TimeSpan? _enablingDurationFromInputStarting;

        /// <summary>
        /// 获取或设置可激活滤镜的时长。
        /// </summary>
        public TimeSpan? EnablingDurationFromInputStarting
        {
            get { return _enablingDurationFromInputStarting; }
            set { _enablingDurationFromInputStarting = value; }
        }

        /// <summary>
        /// 激活目标的 <see cref="Mode"/>。内部会将目标保存起来，以便 <see cref="IsActive"/> 的时候比较。
        /// </summary>
        protected virtual void ActivateTargetMode()
        {
            var activeMode = GetTargetMode();
            activeMode = activeMode ?? throw new InvalidOperationException("重写 GetTargetMode 方法时，不能返回空的 Mode。");
            ActiveModeController.SetActiveMode(activeMode);
            // The target is stored only after SetActiveMode has returned, so IsActive compares
            // against exactly the instance that was handed to the controller.
            _targetMode = new WeakReference<Mode>(activeMode);
        }

        /// <summary>
        /// 取消激活目标的 <see cref="Mode"/>。
        /// </summary>
        protected virtual void DeactivateTargetMode()
        {
            // The controller is invalidated whatever mode it holds, which may belong to another
            // filter.
            ActiveModeController.InvalidateActiveMode();
            _targetMode = null;
        }

        /// <summary>
        /// 获取当前是否可以被激活。
        /// </summary>
        protected bool CanBeActivated() =>
            !IsActive
            && ActiveModeController.ActiveMode == null
            && GetOnCanBeActivatedDelegateResult()
            && IsInEnablingDuration();

        private bool IsInEnablingDuration()
        {
            // Outside a continuous input, the filter can never be activated.
            if (!IsOperating)
            {
                return false;
            }

            if (!EnablingDurationFromInputStarting.HasValue)
            {
                return true;
            }

            // The comparison is strict, so with a five-second window, input that has run for
            // exactly five seconds can no longer activate the filter.
            return OperatingDuration < EnablingDurationFromInputStarting.Value;
        }

        private Predicate<ActiveModeFilter> _onCanBeActivated;

        /// <summary>
        /// 获取或设置用于判断 <see cref="ActiveModeFilter"/> 是否能激活目标 <see cref="Mode"/> 的委托。此时 <see cref="Filter.CurrentMode"/> 也是受其控制的 Mode。
        /// </summary>
        /// <remarks>如果此委托返回 true 或者为 <see langword="null"/>，表示可以激活，否则表示无法激活。</remarks>
        public Predicate<ActiveModeFilter> OnCanBeActivated
        {
            get { return _onCanBeActivated; }
            set { _onCanBeActivated = value; }
        }

        /// <summary>
        /// 调用 <see cref="OnCanBeActivated"/> 获取结果。
        /// </summary>
        /// <returns></returns>
        protected bool GetOnCanBeActivatedDelegateResult()
        {
            var canBeActivated = OnCanBeActivated;
            return canBeActivated == null || canBeActivated(this);
        }

        /// <summary>
        /// 将一个传参为 <see cref="Mode"/> 返回值为 <see cref="Boolean"/> 的委托转换为传参为 <see cref="ActiveModeFilter"/> 返回值为 <see cref="Boolean"/> 的委托。
        /// </summary>
        /// <param name="delegated">返回值为 <see cref="Predicate{T}"/> 类型（传参和转换之后的一致）的委托。</param>
        /// <returns>
        /// 如果不为 <see langword="null"/>，就返回返回值为 <see cref="Predicate{T}"/> 类型的委托，否则为 <see langword="null"/>。
        /// </returns>
        public static Predicate<ActiveModeFilter> ModetoFilterCanBeActivated(Func<Predicate<Mode>> delegated)
        {
            if (delegated == null)
            {
                return null;
            }

            return filter =>
                {
                    // The inner predicate is fetched again on every call, so later changes to its
                    // source take effect without rebuilding this delegate. A null predicate means
                    // the filter can be activated.
                    var predicate = delegated();
                    return predicate == null || predicate(filter.CurrentMode);
                }
                ;
        }
    }
}
