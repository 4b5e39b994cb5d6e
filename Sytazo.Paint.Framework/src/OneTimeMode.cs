/*
 * Wraps another mode so that it handles one user action and the controller then returns to the
 * mode that was active before. Switch notifications and all device input are forwarded to the
 * inner mode. On switch-on the wrapper lends the inner mode its slide and hit-test controller, and
 * on switch-off it takes them back. The previous mode is recorded while switching in. Completed
 * input or an Escape key press then sets the controller's current mode back to it. This requires
 * the controller to have been assigned through ICanControlModes first.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 提供基础的模式嵌套的支持，实现某些功能后返回原先的模式。
    /// </summary>
    public sealed class OneTimeMode : Mode, ICanControlModes, IOneTimeMode, IModeSwitching, IModeSwitched,
        IElementInteractionEnabled
    {
        private readonly Mode _innerMode;

        private readonly bool _isTransientMode;

        private Mode _lastMode;

        private IModeController _modeController;

        private bool _isActive;

        /// <summary>
        /// This is a direct cast, so reading it throws InvalidCastException when the inner mode
        /// does not implement IElementInteractionEnabled.
        /// </summary>
        bool IElementInteractionEnabled.IsElementInteractionEnabled =>
            ((IElementInteractionEnabled)InnerMode).IsElementInteractionEnabled;

        /// <summary>
        /// 初始化 <c>OneTimeMode</c> 的新实例。
        /// </summary>
        /// <param name="mode">一次性的 <c>mode</c> 将使用此 <c>mode</c> 的行为。</param>
        public OneTimeMode([NotNull] Mode mode)
        {
            // Null is rejected, and so is nesting one wrapper in another, so the inner mode is
            // always a plain mode.
            if (mode == null)
                throw new ArgumentNullException(nameof(mode));
            if (mode is OneTimeMode)
                throw new ArgumentException("不允许包装 OneTimeMode 自身。", nameof(mode));
            _innerMode = mode;
        }

        /// <summary>
        /// 初始化 <c>OneTimeMode</c> 的新实例。
        /// </summary>
        /// <param name="mode">一次性的 <c>mode</c> 将使用此 <c>mode</c> 的行为。</param>
        /// <param name="isTransientMode">是否存在宿主, 若存在, 则需要在特定时候会到宿主模式.</param>
        public OneTimeMode([NotNull] Mode mode, bool isTransientMode) : this(mode)
        {
            _isTransientMode = isTransientMode;
        }

        /// <summary>
        /// 当此 <see cref="OneTimeMode"/> 结束后，应用到的模式。
        /// </summary>
        public Mode InnerMode => _innerMode;

        /// <summary>
        /// 获取或设置一个值，
        /// 此值指示在运行一个用户操作后是否要恢复到
        /// <see cref="ModeController.CurrentMode"/> 的值。
        /// </summary>
        public bool AutoSwitchOff { get; set; } = true;

        /// <summary>
        /// 是否为宿主模式.
        /// </summary>
        public bool IsTransientMode => _isTransientMode;

        bool IOneTimeMode.IsActive => _isActive;

        IModeController ICanControlModes.ModeController
        {
            get => _modeController;
            set => _modeController = value;
        }

        internal Mode LastMode
        {
            get => _lastMode;
            private set => _lastMode = value;
        }

        void IOneTimeMode.EndOneTimeMode()
        {
            // Switching the controller back goes through its normal switching path, which in turn
            // reaches OnSwitchOff here.
            _modeController.CurrentMode = LastMode;
        }

        void IModeSwitching.OnSwitchingFrom(ModeSwitchingArgs args)
        {
            (InnerMode as IModeSwitching)?.OnSwitchingFrom(args);
        }

        void IModeSwitching.OnSwitchingTo(ModeSwitchingArgs args)
        {
            // The mode being left becomes the mode to return to.
            _lastMode = args.SourceMode;
            // Chained wrappers are unwrapped. For example, A → OneTime(B) → OneTime(C) records A
            // for C, because OneTime(B) had recorded A.
            while (_lastMode is OneTimeMode mode)
                _lastMode = mode.LastMode;
            (InnerMode as IModeSwitching)?.OnSwitchingTo(args);
        }

        void IModeSwitched.OnSwitchedFrom(ModeSwitchedArgs args)
        {
            (InnerMode as IModeSwitched)?.OnSwitchedFrom(args);
        }

        void IModeSwitched.OnSwitchedTo(ModeSwitchedArgs args)
        {
            (InnerMode as IModeSwitched)?.OnSwitchedTo(args);
        }

        protected override void OnSwitchOn()
        {
            // Focus and the Escape listener go on the slide's board when the slide has a parent,
            // otherwise on the slide itself. CurrentSlide must therefore be set before switch-on.
            var eventSource = (UIElement)CurrentSlide.Parent ?? CurrentSlide;
            eventSource.Focus();
            eventSource.PreviewKeyDown += OnKeyDown;

            // Slide and hit-test controller are handed over before the inner SwitchOn, so the
            // inner mode sees them during its own switch-on.
            InnerMode.CurrentSlide = CurrentSlide;
            InnerMode.HitTestController = HitTestController;
            if (InnerMode is IForOneTimeMode forOneTimeMode)
                forOneTimeMode.OneTimeMode = this;
            InnerMode.SwitchOn();
            // Set last, after the inner mode is on; OnSwitchOff relies on it to undo only a
            // completed switch-on.
            _isActive = true;
        }

        protected override void OnSwitchOff()
        {
            // Returns early when never switched on or already switched off, so the key handler and
            // inner mode are released at most once.
            if (!_isActive)
                return;
            _isActive = false;
            // Computed again from CurrentSlide, so the handler removal matches only if the slide's
            // parent has not changed since switch-on.
            var eventSource = (UIElement)CurrentSlide.Parent ?? CurrentSlide;
            eventSource.PreviewKeyDown -= OnKeyDown;
            // The inner mode is switched off before its slide and controller are cleared, so its
            // own switch-off still sees them.
            InnerMode.SwitchOff();
            InnerMode.CurrentSlide = null;
            InnerMode.HitTestController = null;
            if (InnerMode is IForOneTimeMode forOneTimeMode)
                forOneTimeMode.OneTimeMode = null;
        }

        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            InnerMode.RaiseDeviceHover(e);
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            InnerMode.RaiseDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            InnerMode.RaiseDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            InnerMode.RaiseDeviceUp(e);
        }

        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            // With AutoSwitchOff false the wrapper stays current until Escape or an explicit
            // EndOneTimeMode call.
            if (AutoSwitchOff)
                ((IOneTimeMode)this).EndOneTimeMode();
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape ends the mode without waiting for the input to complete.
            if (e.Key == System.Windows.Input.Key.Escape)
                ((IOneTimeMode)this).EndOneTimeMode();
        }
    }
}
