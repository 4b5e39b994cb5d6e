/*
 * Routes pointer input from pluggable input sources to an ordered list of filters and to one
 * receiving mode, and manages how modes are switched on, switched off and replaced. Each input
 * source is attached to EventSource and raises down, move, hover and up events. Each event goes
 * first to the enabled filters in priority order and then to the active mode, the mode that took
 * the gesture's first down, or the current mode. Two dictionaries keyed by input id track the
 * gesture: one records every down until the gesture ends, the other holds each still-pressed
 * input's latest args. Mode changes run through SwitchMode, SwitchOff and SwitchOn, and element
 * hit testing on the slide is toggled to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
using Sytazo.Diagnostics.Trace;
using Sytazo.ComponentModel;
using Sytazo.IO;
using Sytazo.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 模式 输入事件获取控制类，
    /// 模式输入事件的获取、当前模式的拥有者，以及模式之间的切换。
    /// </summary>
    public class ModeController : IModeController, IActiveModeController, IModeHitTestController
    {
        /// <summary>
        /// 设置模式输入命中测试控制的依赖属性，是附加属性
        /// 给UI界面用的，标记 Slide 为命中的模式控制器
        /// </summary>
        public static readonly DependencyProperty
            ControllerProperty = DependencyProperty.RegisterAttached(
                "Controller",
                typeof(ModeController),
                typeof(ModeController),
                new FrameworkPropertyMetadata(null, ControllerPropertyChangedCallback));

        /// <summary>
        /// Every down event of the current gesture, keyed by input id; entries are not removed on
        /// up, only by CleanInputData, so a non-empty dictionary means a gesture has started and
        /// not yet been cleaned.
        /// </summary>
        [NotNull]
        private readonly Dictionary<int, ModeInputEventArgs> _pressedData = new Dictionary<int, ModeInputEventArgs>();

        /// <summary>
        /// 用于两个模式的键盘按压切换效果
        /// </summary>
        [NotNull]
        private readonly Dictionary<int, ModeInputEventArgs> _pressedDataLastTime = new Dictionary<int, ModeInputEventArgs>();

        /// <summary>
        /// Standard attached-property accessors; setting the value on a Slide runs
        /// ControllerPropertyChangedCallback, which binds the controller to that slide.
        /// </summary>
        public static void SetController(DependencyObject element, ModeController value)
        {
            element.SetValue(ControllerProperty, value);
        }

        public static ModeController GetController(DependencyObject element)
        {
            return (ModeController)element.GetValue(ControllerProperty);
        }

        /// <summary>
        /// Only reacts when the target is a Slide: an old controller driven by a slide is detached
        /// from it, and the new controller is bound unless it already listens to a non-Slide
        /// source.
        /// </summary>
        private static void ControllerPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slide = d as Slide;
            var old = (ModeController)e.OldValue;
            var current = (ModeController)e.NewValue;
            if (slide != null)
            {
                // Clearing EventSource detaches every input source, and clearing _getSlide stops
                // the old controller from resolving this slide.
                if (old?.EventSource is Slide)
                {
                    old.EventSource = null;
                    old._getSlide = null;
                }
            }
            if (slide != null && current != null)
            {
                // A controller already listening to some slide keeps that EventSource (the
                // ??=-style assignment below), but its slide lookup and the modes' CurrentSlide
                // are redirected to this slide.
                if (current.EventSource == null || current.EventSource is Slide)
                {
                    current._getSlide = () => slide;
                    current.UpdateCurrentMode(x => { x.CurrentSlide = slide; });
                    current.EventSource = current.EventSource ?? slide;
                }
            }
        }

        /// <summary>
        /// Hit-test provider taken from the first down of a gesture and forced onto every later
        /// event of that gesture, so all inputs resolve against the same target.
        /// </summary>
        private IModeHitTestProvider _activeModeHitTestProvider;
        private UIElement _eventSource;
        /// <summary>
        /// Starts with one device-based source; AddDataSource appends more, and all of them are
        /// attached whenever EventSource is set.
        /// </summary>
        [NotNull]
        private readonly List<IModeInputSource> _inputSources = new List<IModeInputSource>
        {
            new DeviceModeInputSource()
        };
        private UIElement _container;
        /// <summary>
        /// True after SwitchOn and false after SwitchOff; down and up events are dropped while it
        /// is false.
        /// </summary>
        private bool _hitTestEnabled;
        /// <summary>
        /// Desired state for slide element hit testing; Restore and Disable change it, and
        /// CleanInputData reapplies it when a gesture ends.
        /// </summary>
        private bool _isElementsHitTestEnabled = true;
        /// <summary>
        /// 模式是否是打开的那个状态
        /// </summary>
        private bool IsOn { get => _isOn; set => _isOn = value; }
        private bool _isOn;

        /// <summary>
        /// 当前模式
        /// </summary>
        private Mode _currentMode = new NoneMode();
        /// <summary>
        /// Set for the duration of SwitchOn and SwitchOff; SwitchMode refuses to run while it is
        /// set, and move and hover events are dropped when it is set together with disabled hit
        /// testing.
        /// </summary>
        private bool _isModeControllerSwitching;
        /// <summary>
        /// 响应Mode筛选器对象
        /// </summary>
        [NotNull]
        private readonly List<Filter> _filters = new List<Filter>();
        /// <summary>
        /// Holds the mode that was current when the gesture's first down arrived, so the rest of
        /// that gesture keeps going to it even if CurrentMode changes midway.
        /// </summary>
        private Mode _lastDownTime;
        private Func<Slide> _getSlide;
        /// <summary>
        /// Modifier keys declared by the keyboard-sensitive mode given to SetModeInfo; reset to
        /// None by ClearModeInfo.
        /// </summary>
        private ModifierKeys _modifiers;
        /// <summary>
        /// Temporary mode set through IActiveModeController that takes all input instead of the
        /// current mode until it is invalidated or replaced.
        /// </summary>
        private Mode _activeModeInternal;

        /// <summary>
        /// The slide lookup may later be replaced or cleared by the Controller attached property.
        /// </summary>
        public ModeController(Func<Slide> getSlide)
        {
            _getSlide = getSlide;
        }

        /// <summary>
        /// Lets a mode react to pressing or releasing a modifier without any pointer movement by
        /// replaying the last known position of each pressed input as a move.
        /// </summary>
        private void ModeSlide_KeyDownOrUp(object sender, KeyEventArgs e)
        {
            if (e.IsRepeat)
            {
                return;
            }

            // Parsed as "nothing pressed" OR "hit test disabled and switching"; either ends the
            // handler because there is nothing to replay or the controller is mid-switch.
            if (!_pressedDataLastTime.Any() || !_hitTestEnabled && _isModeControllerSwitching)
            {
                return;
            }

            //Shift
            bool isShiftPressed = _modifiers.HasFlag(ModifierKeys.Shift) &&
                                  (e.Key == Key.LeftShift || e.Key == Key.RightShift);
            //Ctrl
            bool isCtrlPressed = _modifiers.HasFlag(ModifierKeys.Control) &&
                                 (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl);
            //Alt
            bool isAltPressed = _modifiers.HasFlag(ModifierKeys.Alt) &&
                                (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt);

            // WPF reports Alt through SystemKey rather than Key, which is why Alt is tested
            // separately; only modifiers the mode declared trigger a replay.
            if (isShiftPressed || isCtrlPressed || isAltPressed)
            {
                foreach (var item in _pressedDataLastTime)
                {
                    //筛选器
                    this.HandleFilter(item.Value, (filter, args) => filter.RaiseDeviceMove(args));
                    //Mode
                    DeliverModeEvent(item.Value, (mode, args) => mode.RaiseDeviceMove(args));
                }
            }

        }


        /// <summary>
        /// Starts or extends a gesture: records the args in both dictionaries and dispatches the
        /// down to filters, then to the receiving mode.
        /// </summary>
        private void OnSourceInputDown(object sender, ModeInputEventArgs e)
        {
            if (!IsOn)
            {
                CleanInputData();
                return;
            }
            if (!_hitTestEnabled) { return; }
            // On the first down, nothing is recorded yet, so the receiving mode and hit-test
            // provider are captured; for example a second finger touching later inherits the first
            // finger's provider.
            if (!_pressedData.Any())
            {
                _lastDownTime = CurrentMode;
                _activeModeHitTestProvider = e.HitTestProvider;
            }
            else if (_activeModeHitTestProvider != null)
            {
                e.HitTestProvider = _activeModeHitTestProvider;
            }
            _pressedData[e.Id] = e;
            //筛选器
            this.HandleFilter(e, (filter, args) => filter.RaiseDeviceDown(args));
            // Stored after filters run but before the mode sees the down, so the mode and any
            // active-mode replay find this input already in the pressed set.
            _pressedDataLastTime[e.Id] = e;
            //Mode
            DeliverModeEvent(e, (mode, args) => mode.RaiseDeviceDown(args));
        }

        /// <summary>
        /// Updates the input's latest args so modifier replays and active-mode handovers use the
        /// newest position.
        /// </summary>
        private void OnSourceInputMove(object sender, ModeInputEventArgs e)
        {
            if (!IsOn)
            {
                CleanInputData();
                return;
            }
            // Both conditions must hold for the event to be dropped, unlike down and up, which are
            // dropped whenever hit testing is off.
            if (!_hitTestEnabled && _isModeControllerSwitching) { return; }
            if (_activeModeHitTestProvider != null)
            {
                e.HitTestProvider = _activeModeHitTestProvider;
            }
            //筛选器
            this.HandleFilter(e, (filter, args) => filter.RaiseDeviceMove(args));
            if (e == null)
            {
                return;
            }
            _pressedDataLastTime[e.Id] = e;

            DeliverModeEvent(e, (mode, args) => mode.RaiseDeviceMove(args));
        }

        private void OnSourceInputHover(object sender, ModeInputEventArgs e)
        {
            if (!IsOn)
            {
                CleanInputData();
                return;
            }
            if (!_hitTestEnabled && _isModeControllerSwitching) { return; }
            //筛选器
            this.HandleFilter(e, (filter, args) => filter.RaiseDeviceHover(args));
            //Mode
            DeliverModeEvent(e, (mode, args) => mode.RaiseDeviceHover(args));
        }

        /// <summary>
        /// Ends one input and, if it was the last one pressed, finishes the whole gesture; any
        /// exception is rethrown later on the application dispatcher so the current input dispatch
        /// is not broken.
        /// </summary>
        private void OnSourceInputUp(object sender, ModeInputEventArgs e)
        {
            if (!IsOn)
            {
                CleanInputData();
                return;
            }
            if (!_hitTestEnabled) { return; }
            if (_activeModeHitTestProvider != null)
            {
                e.HitTestProvider = _activeModeHitTestProvider;
            }

            try
            {
                try
                {
                    // Removed before dispatch so IsWholeProgressCompleted in the finally block
                    // below already sees this input as released.
                    _pressedDataLastTime.Remove(e.Id);
                    //筛选器
                    this.HandleFilter(e, (filter, args) => filter.RaiseDeviceUp(args));

                    //Mode
                    DeliverModeEvent(e, (mode, args) => mode.RaiseDeviceUp(args));

                    // A null Slide here means the hit-test provider did not resolve one; in debug
                    // builds the exception is created and thrown asynchronously on the dispatcher,
                    // so it surfaces without stopping this handler.
                    if (e.Slide == null && DebuggingProperties.IsDebug)
                    {
                        try
                        {
                            //说明 OnSourceInputUp 方法的 e 没有正常传递 HitTestProvider 过来
                             throw new InvalidOperationException("在 ModeController" +
                                                                 ".OnSourceInputUp 中发现 Slide 为 null，这是不符合预期的。HitTestProvider=" +
                                                                 (e.HitTestProvider?.GetType().FullName ?? "<NULL>") + "。仅调试下抛出");
                        }
                        catch (Exception ex)
                        {
                            var fakeException = ex;
                            Dispatcher.CurrentDispatcher.InvokeAsync(() => ExceptionDispatchInfo.Capture(fakeException).Throw());
                        }
                    }
                }
                finally
                {
                    // Runs even when a filter or mode throws, so a gesture is always cleaned up
                    // once its last input is up.
                    if (IsWholeProgressCompleted())
                    {
                        OnWholeProgressCompleted(e);
                    }
                }
            }
            catch (Exception ex)
            {
                // ExceptionDispatchInfo keeps the original stack trace when the exception is
                // rethrown later from the dispatcher queue.
                var exception = ex;
                System.Windows.Application.Current?.Dispatcher.InvokeAsync(() => ExceptionDispatchInfo.Capture(exception).Throw());
            }
        }

        /// <summary>
        /// 整个输入过程是否已完成，即所有按下的输入都已抬起
        /// </summary>
        public bool IsWholeProgressCompleted() => !_pressedDataLastTime.Any();

        /// <summary>
        /// Tells filters the gesture has ended, then resets gesture state and reapplies element hit
        /// testing.
        /// </summary>
        private void OnWholeProgressCompleted(ModeInputEventArgs e)
        {
            this.HandleFilter(e, (filter, args) => filter.RaiseWholeProgressCompleted());
            CleanInputData();
        }


        /// <summary>
        /// Resets all gesture tracking and applies the element hit-test state that Restore or
        /// Disable may have deferred while inputs were pressed; requires _getSlide to return a
        /// slide.
        /// </summary>
        private void CleanInputData()
        {
            _lastDownTime = null;
            _activeModeHitTestProvider = null;
            _pressedData.Clear();
            _pressedDataLastTime.Clear();
            if (_isElementsHitTestEnabled)
            {
                EnableElementsHitTestPrivate();
            }
            else
            {
                DisableElementsHitTestPrivate();
            }
        }

        /// <summary>
        /// Runs one callback on each usable filter in list order, which is priority order; a
        /// failing filter is logged in release builds and the remaining filters still run.
        /// </summary>
        private void HandleFilter<T>(T e, Action<Filter, T> process) where T : ModeInputEventArgs
        {
            // ToArray takes a snapshot, so filters added or removed by a callback do not disturb
            // this loop; in debug builds a filter without a slide throws instead of being skipped.
            var filters = SortedFilters.Where(filter =>
            {
                if (DebuggingProperties.IsDebug && filter.CurrentSlide == null)
                {
                    throw new ArgumentNullException(nameof(Filter.CurrentSlide), "[Debug] 保留现场，寻找王小明。处理filter时，CurrentSlide不能为空");
                }
                // A filter is skipped if its slide is missing or not loaded, it has no board, or
                // it is disabled.
                if (filter.CurrentSlide == null || !filter.CurrentSlide.IsLoaded || filter.GetBoard() == null)
                {
                    return false;
                }
                return filter.IsEnabled;
            }).ToArray();

            foreach (var filter in filters)
            {
                try
                {
                    process(filter, e);
                }
                catch (Exception ex)
                {
                    // Debug builds rethrow so the first failing filter stops dispatch.
                    if (DebuggingProperties.IsDebug)
                    {
                        throw;
                    }
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// 用于拿到Mode的事件源
        /// </summary>
        public UIElement EventSource
        {
            get => _eventSource;
            // Assigning a new element detaches every input source from the old one and attaches
            // all of them to the new one; null just detaches, and assigning the same element does
            // nothing.
            set
            {
                if (Equals(_eventSource, value))
                {
                    return;
                }

                if (_eventSource != null)
                {
                    foreach (var inputSource in _inputSources)
                    {
                        DetachSource(inputSource);
                    }
                }

                _eventSource = value;

                if (value != null)
                {
                    foreach (var inputSource in _inputSources)
                    {
                        AttachSource(inputSource);
                    }
                }
            }
        }

        public UIElement Container
        {
            get => _container;
            set => _container = value;
        }

        /// <summary>
        /// Containers passed to input sources; AttachSource hands over a delegate, so a Container
        /// set later is still picked up.
        /// </summary>
        private UIElement InternalContainer => Container ?? _eventSource;

        public Mode CurrentMode
        {
            get => _currentMode;
            set
            {
                // NoneMode stands in for "no mode"; assigning the instance that is already current
                // is a no-op.
                if (value == null) { throw new ArgumentNullException(nameof(value), $"{nameof(Mode)} 不能被设置为 null，请使用 {nameof(NoneMode)} 替代。"); }
                if (_currentMode == value) { return; }
                SwitchMode(value);
            }
        }

        /// <summary>
        /// Notifies both modes, runs the core switch, then notifies again; each mode gets its own
        /// args object, and either side can ask to keep the old selection.
        /// </summary>
        private void SwitchMode(Mode value)
        {
            //给予用户（一定程度上）是否可以在写笔/其它输入过程中切换模式的权限。
            if (!IsWholeProgressCompleted() && !(CurrentMode is OneTimeMode))
            {
                // Reached when inputs are still pressed and the current mode is not a OneTimeMode;
                // release builds only trace the error and go on switching.
                StackTrace stackTrace = new StackTrace();
                InvalidOperationException exception = new InvalidOperationException(
                    $"不能在整个输入完成之前切换当前模式，从{CurrentMode?.GetType().FullName ?? "null"}切换到{value.GetType().FullName }模式 \r\n " + stackTrace.ToString());
                Tracer.Error(exception, "Mode", "模式切换", "Paint");
                if (DebuggingProperties.IsDebug)
                {
                    throw exception;
                }
            }

            // Always thrown, because a switch nested inside SwitchOn or SwitchOff would leave the
            // on/off state inconsistent.
            if (_isModeControllerSwitching)
            {
                throw new InvalidOperationException($"整个 {nameof(ModeController)} 切换过程中，不应该切换当前模式，否则将会导致状态不正确");
            }

            var oldMode = _currentMode;
            var newMode = value;

            var sourceArgs = new ModeSwitchingArgs { SourceMode = oldMode, TargetMode = newMode };
            var targetArgs = new ModeSwitchingArgs { SourceMode = oldMode, TargetMode = newMode };

            (oldMode as IModeSwitching)?.OnSwitchingFrom(sourceArgs);
            (newMode as IModeSwitching)?.OnSwitchingTo(targetArgs);

            // Unselect is suppressed if either the old or the new mode sets
            // SuppressSourceModeUnselect.
            var suppressUnselect = sourceArgs.SuppressSourceModeUnselect || targetArgs.SuppressSourceModeUnselect;

            SwitchModeCore(oldMode, newMode, suppressUnselect);

            var sourceSwitchedArgs = new ModeSwitchedArgs { SourceMode = oldMode, TargetMode = newMode };
            var targetSwitchedArgs = new ModeSwitchedArgs { SourceMode = oldMode, TargetMode = newMode };

            (oldMode as IModeSwitched)?.OnSwitchedFrom(sourceSwitchedArgs);
            (newMode as IModeSwitched)?.OnSwitchedTo(targetSwitchedArgs);
        }

        /// <summary>
        /// Passes four steps to the aggregate-exception helper: raise ModeChanging, switch the old
        /// side off, install and switch on the new mode, raise ModeChanged.
        /// </summary>
        private void SwitchModeCore(Mode oldMode, Mode newMode, bool suppressUnselect)
        {
            PaintAggregateExceptionBuilder.DoActionsWithException($"切换 Mode 时发生了异常，从{oldMode?.GetType().Name ?? "一个空的模式" }切换到{newMode?.GetType().Name ?? "一个空的模式" }。异常的详细信息如下：",

                //Mode Changing
                () => EventSource?.RaiseEvent(new RoutedPropertyChangedEventArgs<Mode>
                    (oldMode, newMode, Board.ModeChangingEvent)),

                //SwitchOff
                () =>
                {
                    // While an active mode runs, the current mode has already been switched off by
                    // SetActiveMode, so only the active mode needs switching off and nothing is
                    // unselected.
                    if (_activeModeInternal != null)
                    {
                        //如果存在活动模式，需要取消所有活动模式的操作和SwitchOff。
                        Slide activeModeSlide = _activeModeInternal.CurrentSlide;
                        // The field is cleared before SwitchOff so input arriving during it is not
                        // delivered to a mode that is shutting down; the slide was read earlier
                        // because CurrentSlide is reset right after.
                        var savedActiveMode = _activeModeInternal;
                        _activeModeInternal = null;
                        try
                        {
                            savedActiveMode.SwitchOff();
                        }
                        finally
                        {
                            ClearModeInfo(savedActiveMode, activeModeSlide);
                            savedActiveMode.CurrentSlide = null;
                        }
                    }
                    else
                    {
                        // The public SwitchOff below returns at once for NoneMode or a mode
                        // without a slide.
                        if (!suppressUnselect)
                        {
                            _currentMode?.CurrentSlide?.Unselect();
                        }

                        //不然就把当前的模式SwitchOff  |  【就算是None模式，也会 SwitchOff】
                        if (_currentMode != null)
                        {
                            SwitchOff();
                        }
                    }
                },

                // Switch On
                () =>
                {
                    // Assigned to the field rather than the property so SwitchMode is not entered
                    // again.
                    _currentMode = newMode;
                    SwitchOn();
                },
                () => EventSource?.RaiseEvent(new RoutedPropertyChangedEventArgs<Mode>
                    (oldMode, newMode, Board.ModeChangedEvent)));
        }

        /// <summary>
        /// 打开模式的输入事件获取
        /// </summary>
        public void SwitchOn()
        {
            // For NoneMode, IsOn stays false, so every input handler just clears gesture data.
            if (CurrentMode is NoneMode)
            {
                return;
            }

            // The finally block re-enables input and marks the controller on even if switching on
            // the mode throws.
            _isModeControllerSwitching = true;

            try
            {
                SwitchOnCurrentMode();
            }
            finally
            {
                // Hit testing and IsOn are set last, so input received during SwitchOnCurrentMode
                // is still dropped.
                _hitTestEnabled = true;
                _isModeControllerSwitching = false;
                IsOn = true; // Hidden不会关闭模式的输入捕捉
            }
        }



        /// <summary>
        /// 关闭模式的输入事件获取
        /// </summary>
        public void SwitchOff()
        {
            // Shuts down input handling and the mode; no-op for NoneMode or a mode without a
            // slide, which also prevents a second call after the slide is cleared.
            Mode currentMode = CurrentMode;

            if (currentMode is NoneMode || currentMode.CurrentSlide == null) { return; }
            _isModeControllerSwitching = true;

            //解除捕获
            Mouse.Capture(null);
            Stylus.Capture(null);
            // Marked off before any mode callbacks, so input arriving during shutdown only clears
            // gesture data.
            IsOn = false;
            _hitTestEnabled = false;
            try
            {
                try
                {
                    ((IActiveModeController)this).InvalidateActiveMode();
                    ((IModeHitTestController)this).Restore();
                }
                finally
                {
                    // InvalidateActiveMode has switched the current mode back on by now, so this
                    // SwitchOff is paired; called from SwitchOff, a OneTimeMode always reverts
                    // _currentMode to its LastMode here.
                    SwitchOffCurrentMode(currentMode, isFromSwitchOff: true);
                }
            }
            finally
            {
                //这里是给所有模式做的清理
                ClearModeInfo(currentMode);
                //手动释放 墨迹 幻灯片缓存
                currentMode.CurrentSlide = null;
                // The captured mode was cleaned above while its slide was still set, because
                // ClearModeInfo needs the slide to unhook key handlers; this line clears whichever
                // mode is current now, which may be a reverted LastMode.
                UpdateCurrentMode(x => { x.CurrentSlide = null; });

                //从SwitchOn中移除
                var slide = _getSlide();
                // Filters lose their mode and element change tracking stops, undoing the binding
                // made in SwitchOnCurrentMode.
                _filters.ForEach(x => x.CurrentMode = null);

                if (slide != null)
                {
                    slide.ElementsAdded -= OnElementAdded;
                    slide.ElementsRemoved -= OnElementRemoved;
                }

                _isModeControllerSwitching = false;
            }
        }

        /// <summary>
        /// 开关 Filter
        /// </summary>
        /// <param name="slide"></param>
        internal void SwitchOnFilters(Slide slide)
        {
            // Gives each filter the slide before switching it on; SwitchOffFilters does the
            // reverse order, switching off before clearing the slide.
            _filters.ForEach(x =>
            {
                x.CurrentSlide = slide;
                x.SwitchOn();
            });
        }

        internal void SwitchOffFilters()
        {
            _filters.ForEach(x =>
            {
                x.SwitchOff();
                x.CurrentSlide = null;
            });
        }

        /// <summary>
        /// Wires a mode to this controller and, for keyboard-sensitive modes with modifiers, hooks
        /// key events on the mode's slide, which must then be non-null.
        /// </summary>
        private void SetModeInfo([NotNull]Mode currentMode, IModeController controller)
        {
            if (currentMode is ICanControlModes controlModes)
            {
                controlModes.ModeController = controller;
            }
            currentMode.HitTestController = this;

            if (currentMode is IModeKeyboardSensitive modifierSensitive)
            {
                var modifiers = modifierSensitive.Modifiers;
                if (modifiers != ModifierKeys.None)
                {
                    // A single field, so only the modifiers of the last configured mode are
                    // replayed.
                    _modifiers = modifiers;
                    // Key handlers are hooked only for modes that declare modifiers. Stale last
                    // positions are cleared between gestures, so a gesture in progress is still replayed.
                    currentMode.CurrentSlide.PreviewKeyDown += ModeSlide_KeyDownOrUp;
                    currentMode.CurrentSlide.PreviewKeyUp += ModeSlide_KeyDownOrUp;
                    if (!_pressedData.Any()) { _pressedDataLastTime.Clear(); }
                }
            }
        }



        /// <summary>
        /// Undoes SetModeInfo; a null mode or a missing slide is logged and skipped in release
        /// builds and thrown in debug builds.
        /// </summary>
        private void ClearModeInfo([NotNull]Mode currentMode, Slide slide = null)
        {
            if (currentMode == null)
            {
                try
                {
                    throw new ArgumentNullException(nameof(currentMode));
                }
                catch (Exception ex)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw;
                    }
                    Log.Error(ex);
                    Sytazo.Diagnostics.Trace.Tracer.Error(ex);
                }

                return;
            }

            if (currentMode is ICanControlModes controlModes)
            {
                controlModes.ModeController = null;
            }

            currentMode.HitTestController = null;

            // Modifiers are reset even when the slide is missing and the key handlers below cannot
            // be removed.
            _modifiers = ModifierKeys.None;
            slide = slide ?? currentMode.CurrentSlide;
            if (slide == null)
            {
                try
                {
                    throw new ArgumentException($"在清理 Mode 的时候，发现当前 Mode 的 CurrentSlide 为空" + currentMode.GetType().Name);
                }
                catch (Exception ex)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw;
                    }
                    Log.Error(ex);
                    return;
                }
            }

            // Removing a handler that was never added is harmless, so this also runs for modes
            // that never hooked key events.
            slide.PreviewKeyDown -= ModeSlide_KeyDownOrUp;
            slide.PreviewKeyUp -= ModeSlide_KeyDownOrUp;
        }

        /// <summary>
        /// Applies the same change to the current mode and, if one exists, the active mode, keeping
        /// their CurrentSlide in step.
        /// </summary>
        private void UpdateCurrentMode(Action<Mode> update)
        {
            update(CurrentMode);
            if (_activeModeInternal != null)
            {
                update(_activeModeInternal);
            }
        }



        /// <summary>
        /// Picks the receiving mode in order: active mode, then the mode that took the gesture's
        /// first down, then CurrentMode; nothing is delivered if that mode is off.
        /// </summary>
        private void DeliverModeEvent(ModeInputEventArgs e, Action<Mode, ModeInputEventArgs> deliver)
        {
            var mode = _activeModeInternal ?? _lastDownTime ?? CurrentMode;
            if (mode.IsOn)
            {
                //说明 Mode 使用的 Slide 尚未加入可视化树中
                if (mode.CurrentSlide?.Parent == null)
                {
                    return;
                }
                deliver(mode, e);
            }
        }


        /// <summary>
        /// 
        /// 增加模式事件控制器，接受到的事件源是逐渐叠加而来，能够同时处理反复测试。
        /// </summary>
        /// <param name="inputSource"></param>
        public void AddDataSource(IModeInputSource inputSource)
        {
            // Duplicates are rejected; the source joins the list used whenever EventSource is set.
            if (_inputSources.Contains(inputSource))
            {
                throw new InvalidOperationException("不能重复添加 Mode 的操作数据源。");
            }

            _inputSources.Add(inputSource);
            // Without an event source, setting EventSource attaches it later.
            if (_eventSource != null) { AttachSource(inputSource); }
        }

        /// <summary>
        /// 移除模式事件控制器中的一个数据源
        /// </summary>
        /// <param name="inputSource"></param>
        [PublicAPI]
        public void RemoveDataSource(IModeInputSource inputSource)
        {
            if (!_inputSources.Contains(inputSource))
            {
                throw new InvalidOperationException("不能移除一个不存在的 Mode 操作数据源。");
            }

            // Detach is called even if no EventSource was set.
            _inputSources.Remove(inputSource);
            DetachSource(inputSource);
        }

        public ReadOnlyCollection<IModeInputSource> GetCurrentDataSources()
        {
            // Wraps the live list rather than copying it, so later additions and removals show
            // through.
            return new ReadOnlyCollection<IModeInputSource>(_inputSources);
        }

        private void AttachSource(IModeInputSource source)
        {
            // The container delegate is evaluated by the source when needed, not at attach time.
            source.Attach(EventSource, () => InternalContainer);
            source.InputDown += OnSourceInputDown;
            source.InputMove += OnSourceInputMove;
            source.InputHover += OnSourceInputHover;
            source.InputUp += OnSourceInputUp;
        }

        private void DetachSource(IModeInputSource source)
        {
            // Handlers are removed before Detach, so the source raises nothing into this
            // controller while detaching.
            source.InputDown -= OnSourceInputDown;
            source.InputMove -= OnSourceInputMove;
            source.InputHover -= OnSourceInputHover;
            source.InputUp -= OnSourceInputUp;
            source.Detach();
        }

        #region 过滤器

        /// <summary>
        /// 按优先级排序
        /// </summary>
        private IEnumerable<Filter> SortedFilters => _filters;


        /// <summary>
        /// 添加过滤器
        /// </summary>
        /// <param name="filter"></param>
        public void AddFilter(Filter filter)
        {
            // Binds the filter to the current slide, mode and this controller, then inserts it so
            // the list stays sorted by descending priority.
            if (_filters.Contains(filter))
            {
                throw new InvalidOperationException("不能重复添加 Mode 的操作过滤器。");
            }
            //获取当前操作容器
            filter.CurrentSlide = _getSlide();
            filter.CurrentMode = CurrentMode;
            filter.ActiveModeController = this;
            // 插入到优先级数组中
            // 优先级越大，越早执行，数组顺序和执行顺序一致
            var index = 0;
            // The index counts strictly higher priorities, so a new filter goes before equal ones:
            // priorities [10, 5, 5, 1] plus a new 5 give index 1 and [10, new 5, 5, 5, 1].
            foreach (var item in _filters)
            {
                if (item.Priority > filter.Priority)
                {
                    index += 1;
                }
            }
            // Attach runs before insertion and SwitchOnWhenLoaded after it.
            filter.Attach();
            _filters.Insert(index, filter);
            filter.SwitchOnWhenLoaded();
        }

        /// <summary>
        /// 移除过滤器
        /// </summary>
        /// <param name="filter"></param>
        public void RemoveFilter(Filter filter)
        {
            if (!_filters.Contains(filter))
            {
                throw new InvalidOperationException("不能移除一个不存在的 Mode 操作过滤器。");
            }
            // Mirror of AddFilter: switch off and detach before removal, then drop every reference
            // the filter held.
            filter.SwitchOff();
            filter.Detach();
            _filters.Remove(filter);

            // 清理引用
            filter.CurrentSlide = null;
            filter.CurrentMode = null;
            filter.ActiveModeController = null;
        }

        /// <summary>
        ///  获取当前执行队列。按执行顺序返回
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Filter> GetFilters()
        {
            // Returns the internal list itself, already in execution order.
            return SortedFilters;
        }
        #endregion

        Mode IActiveModeController.ActiveMode => _activeModeInternal;

        /// <summary>
        /// Puts a temporary mode in front of the current one; inputs already pressed are finished
        /// on the mode that had them and replayed as downs on the new mode.
        /// </summary>
        void IActiveModeController.SetActiveMode(Mode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException(nameof(mode));
            }
            if (mode is OneTimeMode)
            {
                throw new ArgumentException("请不要把 OneTimeMode 设置在 ActiveMode ，直接设置需要的Mode就可以在结束的时候回到当前的模式");
            }
            if (CurrentMode is NoneMode)
            {
                throw new InvalidOperationException("当前模式 CurrentMode 是 NoneMode 模式，此时禁止使用 ActiveMode 模式。请确保当前模式处于正常工作状态才允许切换");
            }

            // First active mode: the current mode receives synthetic ups for pressed inputs, then
            // is switched off; a transient OneTimeMode reverts to LastMode at this point.
            if (_activeModeInternal == null)
            {
                // 如果现在没有 ActiveMode 那么现有的笔就需要按照提交给新的 ActiveMode

                var currentMode = CurrentMode;
                try
                {
                    // 如果整个过程中有笔按下，那么需要先让当前模式完成这些笔迹
                    CompletePressedUp(currentMode);
                }
                finally
                {
                    // isFromSwitchOff is false here, so a non-transient OneTimeMode stays current
                    // and is switched back on when the active mode is invalidated.
                    SwitchOffCurrentMode(currentMode, isFromSwitchOff: false);
                }
            }
            else
            {
                // 如果已经存在 ActiveMode 那么现在需要关闭 ActiveMode 响应输入信息
                SwitchOffActiveMode();
            }
            // 准备整个 ActiveMode
            _activeModeInternal = mode;
            // The mode must have its slide before SetModeInfo, which may hook key events on that
            // slide.
            mode.CurrentSlide = _getSlide();
            SetModeInfo(mode, this);
            mode.SwitchOn();

            // 影响切换过程中的状态
            foreach (var pair in _pressedDataLastTime)
            {
                // Each pressed input is replayed as a down so the new mode can continue strokes
                // already in progress, for example two held fingers give two downs.
                mode.RaiseDeviceDown(pair.Value);
            }
        }

        /// <summary>
        /// Ends each pressed input on the given mode with an up built from a clone of its latest
        /// args, so the stored args are left unchanged; the clones are marked with
        /// VirtualDeviceType.Move.
        /// </summary>
        private void CompletePressedUp(Mode mode)
        {
            var inputs = _pressedDataLastTime.Select(pair => pair.Value.Clone());
            foreach (var item in inputs)
            {
                item.VirtualType = VirtualDeviceType.Move;
                mode.RaiseDeviceUp(item);
            }
        }

        /// <summary>
        /// Finishes pending inputs on the active mode and switches it off; the finally block still
        /// switches off and cleans up if finishing throws.
        /// </summary>
        private void SwitchOffActiveMode()
        {
            if (_activeModeInternal == null) { return; }
            var mode = _activeModeInternal;
            // Cleared first so DeliverModeEvent falls back to the other modes during shutdown.
            _activeModeInternal = null;
            try
            {
                CompletePressedUp(mode);
            }
            finally
            {
                mode.SwitchOff();
                ClearModeInfo(mode);
                mode.CurrentSlide = null;
            }
        }

        /// <summary>
        /// Binds the current slide to the current and active modes, ties filters to the current
        /// mode, watches slide element changes, then switches the mode on.
        /// </summary>
        private void SwitchOnCurrentMode()
        {
            Mode currentMode = CurrentMode;
            if (_getSlide != null)
            {
                var slide = _getSlide();
                UpdateCurrentMode(x => { x.CurrentSlide = slide; });

                // Filters see the mode captured at entry, the same one that is switched on below.
                _filters.ForEach(x => { x.CurrentMode = currentMode; });

                // Unsubscribing first keeps the handlers attached once if SwitchOn runs more than
                // once on the same slide.
                if (slide != null)
                {
                    // 解除可能的重复绑定        
                    slide.ElementsAdded -= OnElementAdded;
                    slide.ElementsRemoved -= OnElementRemoved;
                    // 绑定
                    slide.ElementsAdded += OnElementAdded;
                    slide.ElementsRemoved += OnElementRemoved;
                }
            }

            // SetModeInfo runs after the slide is bound above, since keyboard-sensitive modes hook
            // key events on it.
            SetModeInfo(currentMode, this);

            // A mode that is already on is left as is in release builds, keeping SwitchOn and
            // SwitchOff paired.
            if (currentMode.IsOn)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException($"[Debug] 模式的 SwitchOn 和 SwitchOff 不成对。如能记住复现步骤，请告诉王小明。CurrentMode={currentMode.GetType().FullName} _isCurrentModeControllerSwitching={_isModeControllerSwitching}");
                }
            }
            else
            {
                currentMode.SwitchOn();
            }
        }

        /// <summary>
        /// Switches the mode off if it is on, then for a OneTimeMode may restore the previous mode
        /// as current.
        /// </summary>
        private void SwitchOffCurrentMode(Mode currentMode, bool isFromSwitchOff)
        {
            if (currentMode.IsOn)
            {
                currentMode.SwitchOff();
            }
            else
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException($"[Debug] 模式的 SwitchOn 和 SwitchOff 不成对。如能记住复现步骤，请告诉王小明。CurrentMode={currentMode.GetType().FullName} _isCurrentModeControllerSwitching={_isModeControllerSwitching}");
                }
            }

            // From SwitchOff a OneTimeMode always gives way to LastMode; when an active mode takes
            // over, only a transient one does.
            if (currentMode is OneTimeMode mode)
            {
                if (isFromSwitchOff || mode.IsTransientMode)
                {
                    _currentMode = mode.LastMode;
                }
            }
        }

        /// <summary>
        /// Ends the active mode and returns input to the current mode, replaying pressed inputs as
        /// downs so gestures continue on it.
        /// </summary>
        void IActiveModeController.InvalidateActiveMode()
        {
            if (_activeModeInternal == null) { return; }
            try
            {
                SwitchOffActiveMode();
            }
            finally
            {
                SwitchOnCurrentMode();
                // The finally block runs even if switching off the active mode throws, so the
                // current mode is always switched back on.
                foreach (var pair in _pressedDataLastTime)
                {
                    CurrentMode.RaiseDeviceDown(pair.Value);
                }
            }

        }

        /// <summary>
        /// Re-enables hit testing; while any input is pressed, only the flag changes and
        /// CleanInputData applies it at gesture end.
        /// </summary>
        void IModeHitTestController.Restore()
        {
            try
            {
                _isElementsHitTestEnabled = true;
                // Pressed inputs are checked here in _pressedDataLastTime, while Disable checks
                // _pressedData.
                if (!_pressedDataLastTime.Any())
                {
                    EnableElementsHitTestPrivate();
                }
            }
            finally
            {
                // Always applied; requires the current mode to have a slide, otherwise
                // SetIsSlideHitTestVisible throws.
                SetIsSlideHitTestVisible(CurrentMode.CurrentSlide, true);
            }
        }

        /// <summary>
        /// Turns hit testing off for slide elements and the slide; element changes wait until no
        /// gesture data is recorded.
        /// </summary>
        void IModeHitTestController.Disable()
        {
            try
            {
                _isElementsHitTestEnabled = false;
                // After the gesture, CleanInputData reads the flag set above and disables elements
                // then.
                if (!_pressedData.Any())
                {
                    DisableElementsHitTestPrivate();
                }
            }
            finally
            {
                SetIsSlideHitTestVisible(CurrentMode.CurrentSlide, false);
            }
        }

        /// <summary>
        /// 重置模式的幻灯片上所有元素的命中，不再使用模式
        /// </summary>
        private void EnableElementsHitTestPrivate()
        {
            // ClearValue removes the local value so each element falls back to its styled or
            // default hit-test visibility instead of being forced to true.
            foreach (var element in _getSlide().Elements)
            {
                element.ClearValue(UIElement.IsHitTestVisibleProperty);
            }
        }

        /// <summary>
        /// 重置模式的幻灯片上所有元素的命中，开始使用模式
        /// </summary>
        private void DisableElementsHitTestPrivate()
        {
            foreach (var element in _getSlide().Elements)
            {
                // A local value, which overrides styles until EnableElementsHitTestPrivate clears
                // it.
                element.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// Removed elements lose the local override so they do not remain non-hittable elsewhere.
        /// </summary>
        private void OnElementRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            foreach (var element in e.Items)
            {
                element.ClearValue(UIElement.IsHitTestVisibleProperty);
            }
        }

        /// <summary>
        /// New elements follow the current hit-test flag, keeping them consistent with elements
        /// already on the slide.
        /// </summary>
        private void OnElementAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            if (_isElementsHitTestEnabled)
            {
                foreach (var element in e.Items)
                {
                    element.ClearValue(UIElement.IsHitTestVisibleProperty);
                }
            }
            else
            {
                foreach (var element in e.Items)
                {
                    //当幻灯片里面的元素发生变化时候需要改变命中关心
                    element.IsHitTestVisible = false;
                }
            }
        }

        /// <summary>
        /// Enabling clears the attached property rather than setting true, mirroring the element
        /// handling above; a null slide throws.
        /// </summary>
        private static void SetIsSlideHitTestVisible([NotNull]Slide slide, bool value)
        {
            if (slide == null) { throw new ArgumentNullException(nameof(slide)); }
            if (value == true)
            {
                slide.ClearValue(ElementHitTester.IsSlideHitTestVisibleProperty);
            }
            else
            {
                slide.SetValue(ElementHitTester.IsSlideHitTestVisibleProperty, false);
            }
        }
    }
}
