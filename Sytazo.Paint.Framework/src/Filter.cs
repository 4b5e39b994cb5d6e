/*
 * Base for input filters that hold a current mode and an active-mode controller, and that can be
 * switched on and off, enabled and given a priority. Attach and Detach record whether the filter
 * sits on a board. While it is detached, ActiveModeController gives an empty controller, or throws
 * when DebuggingProperties.IsDebug is set, and SetPriority is accepted again. IsEnabled lives in
 * the board's filter settings when the filter implements IAttachedSetting of BoardFilterSettings,
 * and in a private field otherwise. GetSetting fetches settings of a type from the board, creating
 * and configuring them when absent.
 */
using Sytazo.ComponentModel;
using Sytazo.Paint.Framework.Settings;
using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 定义响应 Ink 过滤器的基类型。
    /// </summary>
    public abstract class Filter : InputProcessor, IActiveModeFilter
    {
        private Mode _currentMode;
        private IActiveModeController _activeModeController;

        /// <summary>
        /// 获取当前活动的 <see cref="Mode"/>。
        /// </summary>
        public Mode CurrentMode
        {
            get { return _currentMode; }
            internal set { _currentMode = value; }
        }

        /// <summary>
        /// 获取当前连续输入活动模式的控制器。
        /// </summary>
        public IActiveModeController ActiveModeController
        {
            get
            {
                if (!IsAttached)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw new InvalidOperationException(
                            $"当前的 {nameof(Filter)} 已从 {nameof(Board)} 移除，不能再访问 {nameof(ActiveModeController)} 属性。仅调试下抛出。Filter={GetType().FullName}");
                    }
                    // While detached, a new EmptyActiveModeController is made on each access in
                    // place of the stored controller.
                    return new EmptyActiveModeController();
                }

                return _activeModeController;
            }
            set { _activeModeController = value; }
        }

        #region 显式实现 IActiveModeFilter

        /// <summary>
        /// These explicit members forward to the class properties, so code holding an
        /// IActiveModeFilter can set CurrentMode even though its class setter is internal.
        /// </summary>
        Mode IActiveModeFilter.CurrentMode
        {
            get => CurrentMode;
            set => CurrentMode = value;
        }

        IActiveModeController IActiveModeFilter.ActiveModeController
        {
            get => ActiveModeController;
            set => ActiveModeController = value;
        }

        #endregion

        internal void RaiseWholeProgressCompleted()
        {
            // Lets framework code inside the assembly raise the protected OnWholeProgressCompleted
            // hook that subclasses override.
            OnWholeProgressCompleted();
        }

        /// <summary>
        /// 角色的所有用户输入完全结束之后的事件。
        /// </summary>
        protected virtual void OnWholeProgressCompleted()
        {
        }
        /// <summary>
        /// 打开滤镜。
        /// </summary>
        public sealed override void SwitchOn()
        {
            // IsOn is set before the base call and cleared only after the base switch-off, so it
            // reads true during both base steps.
            IsOn = true;
            base.SwitchOn();
        }
        /// <summary>
        /// 关闭滤镜。
        /// </summary>
        public sealed override void SwitchOff()
        {
            base.SwitchOff();
            IsOn = false;
        }

        internal bool IsOn { get; private set; }

        private bool _notSetPriority = true;
        internal void Attach()
        {
            // After Attach, SetPriority returns false, so a priority has to be set before
            // attaching, for example in a constructor.
            _notSetPriority = false;
            IsAttached = true;
        }

        internal void Detach()
        {
            // Detaching opens SetPriority again until the next Attach.
            _notSetPriority = true;
            IsAttached = false;
        }

        /// <summary>
        /// 获取一个值，指示 Filter 是否已被 Attach 到 Board 中
        /// </summary>
        protected bool IsAttached { get; private set; }

        private bool _isEnabled = true;
        /// <summary>
        /// 获取或设置一个值，控制是否激活当前的 Filter
        /// </summary>
        /// <remarks>
        /// 如果设置了 <see cref="IAttachedSetting{T}.Settings"/>属性，会获取或设置<see cref="BoardFilterSettings.IsEnabled"/>的值。
        /// 否则，获取或设置另一个同名布尔类型来提供该 Filter 所需的行为。
        /// </remarks>

        public virtual bool IsEnabled
        {
            get
            {
                if (this is IAttachedSetting<BoardFilterSettings> setting)
                {
                    // When settings are attached, reads ignore the private field entirely.
                    return setting.Settings.IsEnabled;
                }

                return _isEnabled;
            }
            set
            {
                if (this is IAttachedSetting<BoardFilterSettings> setting)
                {
                    setting.Settings.IsEnabled = value;
                }

                // The field is written even when settings are used, although reads then go to the
                // settings.
                _isEnabled = value;
            }
        }

        private int _priority;
        /// <summary>
        /// 获取 Filter 的优先级。该优先级用于控制 Multiple Touch 模式下的活动 Filter 的铺助条件
        /// </summary>
        internal int Priority => _priority;
        /// <summary>
        /// 设置Filter的优先级。参见 <see cref="Priority"/>
        /// <para>
        /// 在Filter的生命周期内只能设置一次，不能修改（只在第一次有效，其他情况下返回 false 用于指示调用失败）
        /// </para>
        /// </summary>
        /// <param name="priority">将要设置的新Priority的值</param>
        /// <returns>成功返回 true，失败返回 false</returns>
        public bool SetPriority(int priority)
        {
            // Before Attach every call succeeds and the last value wins. Set 5 and then 10, and
            // the priority is 10 once attached.
            if (_notSetPriority)
            {
                this._priority = priority;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 尝试获取过滤器的设置。不存在时则返回新实例。
        /// </summary>
        /// <typeparam name="T">要获取或创建的过滤器设置类型</typeparam>
        /// <returns>成功获取设置实例返回该实例，否则抛出异常</returns>
        protected T GetSetting<T>() where T : BoardFilterSettings, new()
        {
            if (ActiveModeController == null)
            {
                throw new ArgumentException("此时 filter 还没添加进入控制，不应在此时对Filter进行设置。如果是在构造添加 Filter 请使用 AddFilter");
            }

            // GetBoard must return a board; otherwise settings cannot be looked up or created, and
            // an ArgumentException is thrown.
            var board = GetBoard();
            if (board == null)
            {
                throw new ArgumentException("此时的Filter的当前的Slide应该是在 Board 上");
            }

            var setting = board.GetSettings<T>();
            if (setting == null)
            {
                // Missing settings are created with T's parameterless constructor and handed to
                // board.ConfigFrom before being returned.
                setting = new T();
                board.ConfigFrom(setting);
            }

            return setting;
        }
    }
}
