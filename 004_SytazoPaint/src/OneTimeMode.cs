/*
 * Wraps another mode so it runs for one use and then hands control back. Switching, input and the
 * interaction flag are forwarded to the inner mode. OnSwitchingTo remembers the last source mode
 * that is not one-time. OnSwitchOn attaches the inner mode to the slide and listens for Escape.
 * When the last pressed device is released and AutoSwitchOff is set, the mode switches itself off.
 * Escape or EndOneTimeMode sets the controller's current mode back to the remembered mode.
 * Switching on with a slide other than the stored one queues that return instead of starting the
 * inner mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint
{
    /// <summary>
    /// 定义“一次性”模式。
    /// </summary>
    /// <remarks>
    /// <para>
    /// 一次性模式是指这个模式在结束使用后会自行切换到前一个不是一次性模式的模式。这样，用户就无需手工切换一些常用模式以回到原来的模式。
    /// </para>
    /// </remarks>
    public sealed class OneTimeMode : Mode, ICanControlModes, IOneTimeMode, IModeSwitching, IModeSwitched
    {
        /// <summary>
        /// Slide seen at the first switch-on; it is not cleared by OnSwitchOff, so a later
        /// switch-on on another slide takes the return path.
        /// </summary>
        private Slide _currentSlide;
        private readonly Mode _mode;
        private Mode _lastMode;
        private IModeController _modeController;
        /// <summary>
        /// True from a completed inner SwitchOn until OnSwitchOff; it keeps switch-off from running
        /// twice and is reported as IOneTimeMode.IsActive.
        /// </summary>
        private bool _isInnerModeOn;

        /// <summary>
        /// 获取或设置一个值，该值表示是否在结束时自动切换到前一个模式。
        /// </summary>
        public bool AutoSwitchOff { get; set; } = true;

        /// <summary>
        /// Devices currently pressed, keyed by input id; entries are added on down, removed on up
        /// and cleared on switch-off.
        /// </summary>
        private readonly Dictionary<int, ModeInputEventArgs> _devices = new Dictionary<int, ModeInputEventArgs>();

        public OneTimeMode([NotNull] Mode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException(nameof(mode));
            }

            // Refusing to nest keeps _mode from being one-time.
            if (mode is OneTimeMode)
            {
                throw new ArgumentException("不允许包装 OneTimeMode 自身。", nameof(mode));
            }

            _mode = mode;
        }

        /// <summary>
        /// 获取内部模式。
        /// </summary>
        /// <value>
        /// 内部模式。
        /// </value>
        public Mode InnerMode => _mode;

        /// <summary>
        /// 获取或设置一个值，该值表示当前模式是否允许元素交互。
        /// </summary>
        protected internal override bool IsElementInteractionEnabled
        {
            get
            {
                return _mode.IsElementInteractionEnabled;
            }

            set
            {
                _mode.IsElementInteractionEnabled = value;
            }
        }

        bool IOneTimeMode.IsActive
        {
            get
            {
                return _isInnerModeOn;
            }
        }

        IModeController ICanControlModes.ModeController
        {
            get
            {
                return _modeController;
            }

            set
            {
                _modeController = value;
            }
        }

        void IOneTimeMode.EndOneTimeMode()
        {
            // Relies on the controller set through ICanControlModes; that controller then performs
            // the actual switch back.
            _modeController.CurrentMode = _lastMode;
        }

        void IModeSwitching.OnSwitchingFrom(ModeSwitchingArgs args)
        {
            (_mode as IModeSwitching)?.OnSwitchingFrom(args);
        }

        void IModeSwitching.OnSwitchingTo(ModeSwitchingArgs args)
        {
            // Walks through one-time sources: switching from A to one-time X and then to one-time
            // Y makes Y return to A.
            _lastMode = args.SourceMode;

            while (_lastMode is OneTimeMode)
            {
                _lastMode = ((OneTimeMode)_lastMode)._lastMode;
            }
            
            (_mode as IModeSwitching)?.OnSwitchingTo(args);
        }

        void IModeSwitched.OnSwitchedFrom(ModeSwitchedArgs args)
        {
            (_mode as IModeSwitched)?.OnSwitchedFrom(args);
        }

        void IModeSwitched.OnSwitchedTo(ModeSwitchedArgs args)
        {
            (_mode as IModeSwitched)?.OnSwitchedTo(args);
        }


        protected override void OnSwitchOn()
        {
            // 如果 _currentSlide 是空，那么切换黑板的时候换页就将白板切换到某个模式上；否则刚才
            // 有过切换黑板动作 (SwitchingOff / SwitchedOff)，那么我们保存的 __currentSlide 字段其实
            // 已经过时了，不能使用了。
            if (_currentSlide == null)
            {
                _currentSlide = CurrentSlide;
            }
            else if (!Equals(_currentSlide, CurrentSlide))
            {
                // 借用“生命周期”的同一点 %>.<% 实现效果。不能转换页面之后再转换成最初的模式。
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        if (_modeController != null)
                        {
                            _modeController.CurrentMode = _lastMode;
                        }
                    }));

                _currentSlide = null;
                return;
            }

            // Unsubscribed in OnSwitchOff through the window of CurrentSlide at that moment.
            Window.GetWindow(CurrentSlide).PreviewKeyDown += OnKeyDown;
            _mode.CurrentSlide = CurrentSlide;
            _mode.HitTestController = HitTestController;

            // Inner modes implementing IForOneTimeMode get this wrapper until switch-off sets it
            // back to null.
            if ((_mode as IForOneTimeMode) != null)
            {
                ((IForOneTimeMode)_mode).OneTimeMode = this;
            }

            _mode.SwitchOn();
            _isInnerModeOn = true;
        }

        protected override void OnSwitchOff()
        {
            // After the slide-change path the inner mode never started, so there is nothing to
            // switch off.
            if (_currentSlide == null)
            {
                return;
            }

            if (!_isInnerModeOn)
            {
                return;
            }

            _isInnerModeOn = false;

            Window.GetWindow(CurrentSlide).PreviewKeyDown -= OnKeyDown;
            _mode.SwitchOff();
            _mode.CurrentSlide = null;
            _mode.HitTestController = null;

            if ((_mode as IForOneTimeMode) != null)
            {
                ((IForOneTimeMode)_mode).OneTimeMode = null;
            }

            _devices.Clear();
        }

        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            _mode.RaiseDeviceHover(e);
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            _devices[e.Id] = e;
            _mode.RaiseDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            _mode.RaiseDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            _mode.RaiseDeviceUp(e);
            _devices.Remove(e.Id);
            // With devices 1 and 2 down, lifting 1 keeps the mode on and lifting 2 empties the set
            // and switches off; an up for an untracked id also switches off when the set is empty.
            if (!_devices.Any() && AutoSwitchOff)
            {
                SwitchOff();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape ends the mode by returning to the remembered mode.
            if (e.Key == Key.Escape)
            {
                ((IOneTimeMode)this).EndOneTimeMode();
            }
        }
    }
}
