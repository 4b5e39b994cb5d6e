/*
 * Routes pointer, stylus and touch input from attachable input sources to the current Mode, or to
 * a temporarily active mode that takes it over, after passing each event through a
 * priority-ordered list of filters. Setting EventSource attaches every input source to that
 * element. Setting CurrentMode runs the switching callbacks, switches the old mode off and the new
 * one on, and raises the changing and changed routed events. Per-device argument tables track
 * which devices are down, so a mode swap in the middle of a gesture can send synthetic ups to the
 * outgoing mode and replay downs to the incoming one. Element hit-testing is toggled here too, and
 * element changes wait until the last device is released.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Windows;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{

   /// <summary>
   /// 用于管理当前的 <see cref="Mode"/> 和相应的输入设备的类。
   /// </summary>
   public class ModeController : IModeController, IActiveModeController, IModeHitTestController
   {
      /// <summary>
      /// Attached property that binds a controller to a Slide; the change callback wires the slide
      /// in as event source and slide provider.
      /// </summary>
      public static readonly DependencyProperty ControllerProperty = DependencyProperty.RegisterAttached(
          "Controller", typeof(ModeController), typeof(ModeController),
          new FrameworkPropertyMetadata(null, ControllerPropertyChangedCallback));

      public static void SetController(DependencyObject element, ModeController value)
      {
         element.SetValue(ControllerProperty, value);
      }
      public static ModeController GetController(DependencyObject element)
      {
         return (ModeController)element.GetValue(ControllerProperty);
      }

      /// <summary>
      /// Every down accepted during the current interaction, keyed by device id; it is cleared only
      /// when the last pressed device goes up, so it is non-empty for the whole gesture.
      /// </summary>
      [NotNull]
      private readonly Dictionary<int, ModeInputEventArgs> _pressingArgs = new Dictionary<int, ModeInputEventArgs>();
      /// <summary>
      /// Latest arguments of each device that is still pressed after the filters ran; moves
      /// overwrite the entry and an up removes it.
      /// </summary>
      [NotNull]
      private readonly Dictionary<int, ModeInputEventArgs> _modePressedArgs = new Dictionary<int, ModeInputEventArgs>();
      /// <summary>
      /// Hit tester taken from the first down of an interaction and forced onto every later event
      /// until the interaction ends.
      /// </summary>
      private IModeHitTestProvider _currentHitTester;

      private UIElement _eventSource;
      /// <summary>
      /// Starts as NoneMode and can never become null, because the CurrentMode setter rejects null.
      /// </summary>
      private Mode _currentMode = new NoneMode();
      /// <summary>
      /// A device input source is present from construction; more can be added with AddDataSource.
      /// </summary>
      private readonly List<IModeInputSource> _dataSources = new List<IModeInputSource>
      {
         new DeviceModeInputSource()
      };
      /// <summary>
      /// Kept in descending priority order by AddFilter.
      /// </summary>
      private readonly List<Filter> _filters = new List<Filter>();

      /// <summary>
      /// True once SwitchOn finished; downs and ups are dropped while false.
      /// </summary>
      private bool _isCurrentModeOn;
      private bool _isCurrentModeSwitching;
      private Mode _lastMode;
      /// <summary>
      /// Hit-test state requested by Restore or Disable, applied to elements immediately or after
      /// the last up.
      /// </summary>
      private bool _currentHitTestValue = true;
      /// <summary>
      /// Modifier keys the current mode declared through ModeKeyModifiersSensitiveAttribute; None
      /// when the mode declares none.
      /// </summary>
      private ModifierKeys _currentModifierKeys = ModifierKeys.None;
      private Func<Slide> _getCurrentSlide;
      /// <summary>
      /// Mode that temporarily receives input instead of CurrentMode; null when none is set.
      /// </summary>
      private Mode _activeMode;


      public ModeController(Func<Slide> getSlide)
      {
         _getCurrentSlide = getSlide;
         // Every controller starts with an ExclusiveModeFilter installed.
         AddFilter(new ExclusiveModeFilter());
      }

      /// <summary>
      /// 组织事件并路由到 <see cref="_dataSources"/> 中的事件。
      /// </summary>
      private void ModeSlide_KeyDownOrUp(object sender, KeyEventArgs e)
      {
         if (e.IsRepeat)
         {
            return;
         }
         // Modifier changes only matter while a device is held, and are ignored while the mode is
         // being switched off.
         if (!_modePressedArgs.Any() || (!_isCurrentModeOn && _isCurrentModeSwitching))
         {
            return;
         }
         // Only a key that matches a declared modifier reacts; with Shift declared, pressing Ctrl
         // does nothing.
         var isShift = _currentModifierKeys.HasFlag(ModifierKeys.Shift) && (e.Key == Key.LeftShift || e.Key == Key.RightShift);
         var isCtrl = _currentModifierKeys.HasFlag(ModifierKeys.Control) && (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl);
         var isAlt = _currentModifierKeys.HasFlag(ModifierKeys.Alt) && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt); // 当使用 Alt 时，实际的键值是 Key.System。
         if (isShift || isCtrl || isAlt)
         {
            // Each held device is replayed to the filters and the mode as a move with its last
            // recorded arguments, so a modifier press or release takes effect without the pointer
            // moving.
            foreach (var args in _modePressedArgs)
            {
               HandleFilter(args.Value, (filter, a) => filter.RaiseDeviceMove(a));
               DeliverModeEvent(x => x.RaiseDeviceMove(args.Value));
            }
         }
      }

      private void OnSourceInputDown(object sender, ModeInputEventArgs e)
      {
         if (!_isCurrentModeOn)
         {
            return;
         }

         // With nothing pressed this down starts an interaction, so its provider becomes the
         // shared one; later fingers of the same gesture reuse it.
         if (!_pressingArgs.Any())
         { // 记录当前整个交互过程使用的屏幕元素命中测试。
            _currentHitTester = e.HitTestProvider;
         }
         else if (_currentHitTester != null)
         {
            e.HitTestProvider = _currentHitTester;
         }

         // Recorded before the filters run, while _modePressedArgs is written after, so the
         // filters see the down without it counting as mode-pressed.
         _pressingArgs[e.Id] = e;
         HandleFilter(e, (filter, args) => filter.RaiseDeviceDown(args));
         _modePressedArgs[e.Id] = e;

         DeliverModeEvent(x => x.RaiseDeviceDown(e));
      }

      private void OnSourceInputMove(object sender, ModeInputEventArgs e)
      {
         // Moves and hovers are dropped only while the mode is switching off, not when it is
         // merely off.
         if (!_isCurrentModeOn && _isCurrentModeSwitching)
         {
            return;
         }

         if (_currentHitTester != null)
         {
            e.HitTestProvider = _currentHitTester;
         }
         HandleFilter(e, (filter, args) => filter.RaiseDeviceMove(args));

         if (e is null)
         {
            return;
         }

         _modePressedArgs[e.Id] = e;
         DeliverModeEvent(x => x.RaiseDeviceMove(e));
      }

      private void OnSourceInputHover(object sender, ModeInputEventArgs e)
      {
         if (!_isCurrentModeOn && _isCurrentModeSwitching)
         {
            return;
         }

         HandleFilter(e, (filter, args) => filter.RaiseDeviceHover(args));

         DeliverModeEvent(x => x.RaiseDeviceHover(e));
      }

      private void OnSourceInputUp(object sender, ModeInputEventArgs e)
      {
         if (!_isCurrentModeOn)
         {
            return;
         }

         if (_currentHitTester != null)
         {
            e.HitTestProvider = _currentHitTester;
         }

         try
         {
            HandleFilter(e, (filter, args) => filter.RaiseDeviceUp(args));

            // Removed before the mode sees the up, so the emptiness check in finally reflects this
            // release.
            _modePressedArgs.Remove(e.Id);

            try
            {
               DeliverModeEvent(x => x.RaiseDeviceUp(e));
            }
            finally
            {
               // The last release ends the interaction: filters hear completion, the shared hit
               // tester and down records reset, and any hit-test change that Restore or Disable
               // deferred is applied to the elements.
               if (!_modePressedArgs.Any())
               {
                  HandleFilter(e, (filter, args) => filter.RaiseWholeProgressCompleted());
                  _currentHitTester = null;
                  _pressingArgs.Clear();

                  if (_currentHitTestValue)
                  {
                     EnableElementsHitTestPrivate();
                  }
                  else
                  {
                     DisableElementsHitTestPrivate();
                  }
               }
            }
         }
         catch (Exception ex)
         {
#pragma warning disable 4014 // 这里是异步函数，不需要等待。
            // Exceptions from filters or the mode are rethrown later on the dispatcher;
            // ExceptionDispatchInfo keeps the original stack trace.
            Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
#pragma warning restore 4014
            {
               ExceptionDispatchInfo.Capture(ex).Throw(); // 尽快把 ModeStrategy.RaiseDeviceInput 抛出的异常抛到异常处理程序界面。
            }));
         }
      }

      private void HandleFilter<T>(T e, Action<Filter, T> process) where T : ModeInputEventArgs
      {
         // Disabled filters are skipped, and filters run in list order, highest priority first.
         var filters = SortedFilters.Where(filter => filter.IsEnabled).ToArray(); // 要有个副本，以免遇到“执行过程中集合发生改变”的异常信息。
         foreach (var filter in filters)
         {
            try
            {
               // A throwing filter is logged and the remaining filters still run.
               process(filter, e);
            }
            catch (Exception ex)
            {
               // 当执行某个备忘操作的数据输入处理过滤器操作失败时，不影响其它备忘操作执行。
               Log.Error(ex);
            }
         }
      }

      /// <summary>
      /// 获取或设置 Mode 数据源关联到的事件源对象。
      /// </summary>
      public UIElement EventSource
      {
         get => _eventSource;
         set
         {
            // Assigning the same element again does nothing, so sources are not attached twice.
            if (Equals(_eventSource, value))
            {
               return;
            }
            if (!ReferenceEquals(_eventSource, null))
            { // 将当前数据源与 Board 解绑。
               foreach (var source in _dataSources)
               {
                  DetachSource(source);
               }
            }
            _eventSource = value;
            if (!ReferenceEquals(value, null))
            { // 将 Slide 与数据源进行关联。
               foreach (var source in _dataSources)
               {
                  AttachSource(source);
               }
            }
         }
      }

      /// <summary>
      /// 获取或设置 Mode 数据源关联到的容器对象。如果未设置，则使用 <see cref="EventSource"/> 的值。
      /// </summary>
      [CanBeNull]
      public UIElement Container { get; set; }

      /// <summary>
      /// Container falls back to the event source when unset.
      /// </summary>
      private UIElement InternalContainer => Container ?? _eventSource;

      /// <summary>
      /// 获取当前的 <see cref="Mode"/> 实例。
      /// </summary>
      public Mode CurrentMode
      {
         get => _currentMode;
         set
         {
            // NoneMode is the value that stands for no mode.
            if (value == null)
            {
               throw new ArgumentNullException(nameof(value), "Mode 不能被设置为 null，请使用 NoneMode 替代。");
            }
            if (_currentMode == value)
            {
               return;
            }
            var oldMode = _currentMode;
            var newMode = value;
            var oldModeSwitchingArgs = new ModeSwitchingArgs { SourceMode = oldMode, TargetMode = newMode };
            // Each mode gets its own args object, and unselecting is suppressed if either side
            // asks for it.
            var newModeSwitchingArgs = new ModeSwitchingArgs { SourceMode = oldMode, TargetMode = newMode };
            (oldMode as IModeSwitching)?.OnSwitchingFrom(oldModeSwitchingArgs);
            (newMode as IModeSwitching)?.OnSwitchingTo(newModeSwitchingArgs);
            var suppressUnselect = oldModeSwitchingArgs.SuppressSourceModeUnselect || newModeSwitchingArgs.SuppressSourceModeUnselect;

            // Switching callbacks run before the core swap, switched callbacks after, both old
            // mode first.
            SwitchModeCore(oldMode, newMode, suppressUnselect);

            var oldModeSwitchedArgs = new ModeSwitchedArgs { SourceMode = oldMode, TargetMode = newMode };
            var newModeSwitchedArgs = new ModeSwitchedArgs { SourceMode = oldMode, TargetMode = newMode };
            (oldMode as IModeSwitched)?.OnSwitchedFrom(oldModeSwitchedArgs);
            (newMode as IModeSwitched)?.OnSwitchedTo(newModeSwitchedArgs);
         }
      }

      private void SwitchModeCore(Mode oldMode, Mode newMode, bool suppressUnselect)
      {
         // Four steps run in order: raise ModeChanging, tear down, install the new mode, raise
         // ModeChanged.
         PaintAggregateExceptionBuilder.DoActionsWithException("切换 Mode 时发生了异常。异常的详细信息如下：",
            () => EventSource?.RaiseEvent(new RoutedPropertyChangedEventArgs<Mode>(oldMode, newMode, Board.ModeChangingEvent)),
            () =>
            {
               // When an active mode has taken over, only it is torn down; CurrentMode was already
               // switched off when the active mode was set. Its slide is read first because
               // ClearModeInfo needs it after CurrentSlide is cleared.
               if (_activeMode != null)
               {
                  var slide = _activeMode.CurrentSlide;
                  var currentMode = _activeMode;
                  try
                  {
                     currentMode.SwitchOff();
                  }
                  finally
                  {
                     ClearModeInfo(currentMode, slide);
                     currentMode.CurrentSlide = null;
                     _activeMode = null;
                  }
               }
               else
               {
                  if (!suppressUnselect)
                  {
                     _currentMode?.CurrentSlide?.Unselect();
                  }
                  if (_currentMode != null)
                  {
                     SwitchOff();
                  }
               }
            },
            () =>
            {
               // _lastMode is updated before _currentMode, so SwitchOn passes the outgoing mode to
               // SetModeInfo.
               _lastMode = _currentMode;
               _currentMode = newMode;
               SwitchOn();
            },
            () => EventSource?.RaiseEvent(new RoutedPropertyChangedEventArgs<Mode>(oldMode, newMode, Board.ModeChangedEvent)));
      }

      /// <summary>
      /// 获取和操作相关的过滤器。不需要按照优先级进行排列。
      /// </summary>
      private IEnumerable<Filter> SortedFilters => _filters;

      /// <summary>
      /// 给模式控制器添加一个操作过滤器。
      /// </summary>
      /// <param name="filter">操作过滤器。</param>
      public void AddFilter(Filter filter)
      {
         if (_filters.Contains(filter))
         {
            throw new InvalidOperationException("不能重复添加 Mode 的操作过滤器。");
         }

         filter.CurrentSlide = _getCurrentSlide();
         filter.CurrentMode = CurrentMode;
         filter.ActiveModeController = this;

         // The index counts filters with higher priority, so the new filter lands in front of
         // equal ones: priorities 5, 3, 1 plus a new 3 give index 1 and the order 5, new 3, 3, 1.
         var index = 0;
         foreach (var item in _filters)
         {
            if (item.Priority > filter.Priority)
            {
               index++;
            }
         }
         // The filter is attached before insertion and switched on only if its slide is already
         // loaded.
         filter.Attach();
         _filters.Insert(index, filter);
         if (filter.CurrentSlide?.IsLoaded ?? false)
         {
            filter.SwitchOn();
         }
      }

      /// <summary>
      /// 从模式控制器移除一个操作过滤器。
      /// </summary>
      /// <param name="filter">操作过滤器。</param>
      public void RemoveFilter(Filter filter)
      {
         if (!_filters.Contains(filter))
         {
            throw new InvalidOperationException("不能移除一个不存在的 Mode 操作过滤器。");
         }
         // Teardown mirrors AddFilter in reverse: switch off, detach, then remove and clear
         // references.
         filter.SwitchOff();
         filter.Detach();
         _filters.Remove(filter);
         filter.CurrentSlide = null;
         filter.CurrentMode = null;
         filter.ActiveModeController = null;
      }

      /// <summary>
      /// 获取添加的过滤器。按优先级进行排序。
      /// </summary>
      /// <returns></returns>
      public IEnumerable<Filter> GetFilters()
      {
         return SortedFilters;
      }

      /// <summary>
      /// 添加 Mode 数据源。
      /// </summary>
      /// <param name="inputSource">要添加的数据源。</param>
      public void AddDataSource(IModeInputSource inputSource)
      {
         if (_dataSources.Contains(inputSource))
         {
            throw new InvalidOperationException("不能重复添加 Mode 的操作数据源。");
         }

         _dataSources.Add(inputSource);
         // Without an event source, attaching waits until EventSource is assigned.
         if (!ReferenceEquals(_eventSource, null)) { AttachSource(inputSource); }
      }

      /// <summary>
      /// 移除 Mode 数据源。
      /// </summary>
      /// <param name="inputSource">要移除的数据源。</param>
      public void RemoveDataSource(IModeInputSource inputSource)
      {
         if (!_dataSources.Contains(inputSource))
         {
            throw new InvalidOperationException("不能移除一个不存在的 Mode 操作数据源。");
         }

         _dataSources.Remove(inputSource);
         DetachSource(inputSource);
      }

      private void AttachSource(IModeInputSource source)
      {
         // The container is passed as a function, so a Container assigned later is picked up when
         // the source calls it.
         source.Attach(EventSource, () => InternalContainer);
         source.InputDown += OnSourceInputDown;
         source.InputMove += OnSourceInputMove;
         source.InputHover += OnSourceInputHover;
         source.InputUp += OnSourceInputUp;
      }

      private void DetachSource(IModeInputSource source)
      {
         source.InputDown -= OnSourceInputDown;
         source.InputMove -= OnSourceInputMove;
         source.InputHover -= OnSourceInputHover;
         source.InputUp -= OnSourceInputUp;
         source.Detach();
      }

      private static void ControllerPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         // Only Slide targets are handled; other elements keep the property with no effect.
         var slide = d as Slide;
         var controller = (ModeController)e.OldValue;
         var newController = (ModeController)e.NewValue;
         if (slide != null)
         {
            // The old controller is unbound only if its event source is a Slide; a controller
            // attached to some other element keeps it.
            if (controller?.EventSource is Slide)
            {
               controller.EventSource = null;
               controller._getCurrentSlide = null;
            }
         }
         if (slide != null && newController != null)
         {
            // A controller already bound to a non-Slide event source is left alone; otherwise this
            // slide becomes its slide provider, the slide of its modes and, if none was set, its
            // event source.
            if (newController.EventSource == null || newController.EventSource is Slide)
            {
               newController._getCurrentSlide = () => slide;
               newController.UpdateCurrentMode(x => x.CurrentSlide = slide);
               newController.EventSource = newController.EventSource ?? slide;
            }
         }
      }

      /// <summary>
      /// 让当前的模式开始工作，主要是执行 <see cref="Mode.SwitchOn"/> 和 <see cref="Filter.SwitchOn"/> 方法的操作。
      /// </summary>
      public void SwitchOn()
      {
         var currentMode = CurrentMode;
         // NoneMode never runs, so SwitchOn leaves the controller off.
         if (currentMode is NoneMode)
         {
            return;
         }

         // The switching flag stays set until Mode.SwitchOn returns, and the finally marks the
         // mode on even if it throws.
         _isCurrentModeSwitching = true;

         if (_getCurrentSlide != null)
         {
            var currentSlide = _getCurrentSlide();
            UpdateCurrentMode(x => x.CurrentSlide = currentSlide);
            SortedFilters.ForEach(x => x.CurrentMode = currentMode);
            if (currentSlide != null)
            {
               // Element add and remove events keep the hit-test state of new or departing
               // elements in step.
               currentSlide.ElementsAdded += OnElementAdded;
               currentSlide.ElementsRemoved += OnElementRemoved;
            }
         }

         SetModeInfo(currentMode, _lastMode, this);
         try
         {
            currentMode.SwitchOn();
         }
         finally
         {
            _isCurrentModeOn = true;
            _isCurrentModeSwitching = false;
         }
      }

      /// <summary>
      /// 停止当前模式运作，主要是执行 <see cref="Mode.SwitchOff"/> 和 <see cref="Filter.SwitchOff"/> 方法的操作。
      /// </summary>
      public void SwitchOff()
      {
         var currentMode = CurrentMode;
         // Nothing to stop when no mode runs or the mode has no slide.
         if (currentMode is NoneMode || currentMode.CurrentSlide == null)
         {
            return;
         }

         _isCurrentModeSwitching = true;
         // Mouse and stylus capture are released and input is marked off before the mode tears
         // down, so downs and ups arriving meanwhile are dropped.
         Mouse.Capture(null);
         Stylus.Capture(null);
         _isCurrentModeOn = false;

         try
         { // 工作模式向后台模式转换，包括两个操作：转换前的准备工作（SwitchOff）、转换后的收尾工作（SwitchOn）。
            // Any active mode is ended and hit-testing restored first; the mode's own SwitchOff
            // runs even if those throw.
            try
            {
               ((IActiveModeController)this).InvalidateActiveMode();
               ((IModeHitTestController)this).Restore();
            }
            finally
            {
               currentMode.SwitchOff();
            }
         }
         finally
         {
            // The slide is read again here because CurrentSlide on the modes was just cleared.
            ClearModeInfo(currentMode);
            UpdateCurrentMode(x => x.CurrentSlide = null);
            var currentSlide = _getCurrentSlide();
            SortedFilters.ForEach(x => x.CurrentMode = null);
            if (currentSlide != null)
            {
               currentSlide.ElementsAdded -= OnElementAdded;
               currentSlide.ElementsRemoved -= OnElementRemoved;
            }
            _isCurrentModeSwitching = false;
         }
      }

      /// <summary>
      /// Gives every filter the slide, then switches it on, in priority order.
      /// </summary>
      internal void SwitchOnFilters(Slide slide)
      {
         SortedFilters.ForEach(x =>
         {
            x.CurrentSlide = slide;
            x.SwitchOn();
         });
      }

      /// <summary>
      /// Switches every filter off before dropping its slide.
      /// </summary>
      internal void SwitchOffFilters()
      {
         SortedFilters.ForEach(x =>
         {
            x.SwitchOff();
            x.CurrentSlide = null;
         });
      }

      private void SetModeInfo([NotNull] Mode currentMode, [CanBeNull] Mode lastMode, IModeController controller)
      {
         if (currentMode is ICanControlModes mode)
         {
            mode.ModeController = controller;
         }
         currentMode.HitTestController = this;

         // 命令按键绑定
         var modeKeyModifiersSensitive = (ModeKeyModifiersSensitiveAttribute)currentMode.GetType().GetCustomAttribute(typeof(ModeKeyModifiersSensitiveAttribute));
         if (modeKeyModifiersSensitive != null)
         {
            var modifiers = modeKeyModifiersSensitive.Modifiers;
            if (modifiers != ModifierKeys.None)
            {
               _currentModifierKeys = modifiers;

               // Needs the mode's slide to be set already, which SwitchOn and SetActiveMode do
               // before calling this.
               currentMode.CurrentSlide.PreviewKeyDown += ModeSlide_KeyDownOrUp;
               currentMode.CurrentSlide.PreviewKeyUp += ModeSlide_KeyDownOrUp;

               // Presses recorded before this mode took over are forgotten.
               _modePressedArgs.Clear();
            }
         }
      }

      private void ClearModeInfo([NotNull] Mode currentMode, Slide slide = null)
      {
         // 命令按键绑定去掉
         if (currentMode is ICanControlModes mode)
         {
            mode.ModeController = null;
         }
         currentMode.HitTestController = null;

         _currentModifierKeys = ModifierKeys.None;
         // A slide passed in wins, for callers that clear CurrentSlide before calling; removing a
         // handler that was never added does nothing.
         slide = slide ?? currentMode.CurrentSlide;
         slide.PreviewKeyDown -= ModeSlide_KeyDownOrUp;
         slide.PreviewKeyUp -= ModeSlide_KeyDownOrUp;
      }

      private void UpdateCurrentMode(Action<Mode> update)
      {
         // Changes are applied to both CurrentMode and any active mode, so both see the same
         // slide.
         update(CurrentMode);
         if (_activeMode != null)
         {
            update(_activeMode);
         }
      }

      private void DeliverModeEvent(Action<Mode> deliver)
      {
         // Exactly one mode receives each event: the active mode when set, otherwise CurrentMode.
         deliver(_activeMode ?? CurrentMode);
      }

      Mode IActiveModeController.ActiveMode => _activeMode;

      void IActiveModeController.SetActiveMode(Mode mode)
      {
         if (mode == null)
         {
            throw new ArgumentNullException(nameof(mode));
         }

         // Taking over from CurrentMode: its presses get synthetic ups and it is switched off
         // directly, not through SwitchOff, so its slide and key bindings stay.
         if (_activeMode == null)
         {
            try
            {
               var current = CurrentMode;
               CompletePressedUp(current);
            }
            finally
            {
               CurrentMode.SwitchOff();
            }
         }
         else
         {
            SwitchOffActiveMode();
         }

         _activeMode = mode;

         mode.CurrentSlide = _getCurrentSlide();
         SetModeInfo(mode, CurrentMode, this);
         mode.SwitchOn();

         // Devices still down are replayed as downs, so the new mode picks up the gesture in the
         // middle: two fingers down give the old mode two virtual ups and the new mode two downs.
         foreach (var argsPair in _modePressedArgs)
         {
            mode.RaiseDeviceDown(argsPair.Value);
         }
      }

      private void CompletePressedUp(Mode mode)
      {
         // Clones are sent so the stored down records keep their original VirtualType.
         foreach (var args in _modePressedArgs.Select(pair => pair.Value.Clone()))
         {
            args.VirtualType = VirtualDeviceType.VirtualUp;
            mode.RaiseDeviceUp(args);
         }
      }

      private void SwitchOffActiveMode()
      {
         if (_activeMode == null)
         {
            return;
         }

         var currentActiveMode = _activeMode;
         // Cleared before teardown, so events delivered meanwhile go to CurrentMode.
         _activeMode = null;

         try
         {
            CompletePressedUp(currentActiveMode);
         }
         finally
         {
            currentActiveMode.SwitchOff();
            ClearModeInfo(currentActiveMode);
            currentActiveMode.CurrentSlide = null;
         }
      }

      void IActiveModeController.InvalidateActiveMode()
      {
         if (_activeMode == null)
         {
            return;
         }

         try
         {
            SwitchOffActiveMode();
         }
         finally
         {
            // CurrentMode resumes even if the active mode failed to stop, and receives a down for
            // each held device.
            CurrentMode.SwitchOn();
            foreach (var modePressedArgs in _modePressedArgs)
            {
               CurrentMode.RaiseDeviceDown(modePressedArgs.Value);
            }
         }
      }

      void IModeHitTestController.Restore()
      {
         try
         {
            _currentHitTestValue = true;
            // Element hit-testing is left alone while devices are pressed; the last up applies it.
            // The slide-level flag changes at once.
            if (!_modePressedArgs.Any())
            {
               EnableElementsHitTestPrivate();
            }
         }
         finally
         {
            SetIsSlideHitTestVisible(CurrentMode.CurrentSlide, true);
         }
      }

      void IModeHitTestController.Disable()
      {
         try
         {
            _currentHitTestValue = false;
            // The check here is on _pressingArgs, which stays filled until the interaction fully
            // ends.
            if (!_pressingArgs.Any())
            {
               DisableElementsHitTestPrivate();
            }
         }
         finally
         {
            SetIsSlideHitTestVisible(CurrentMode.CurrentSlide, false);
         }
      }

      private void EnableElementsHitTestPrivate()
      {
         foreach (var element in _getCurrentSlide().Elements)
         {
            // ClearValue drops the local value rather than forcing true, so the element's own
            // default applies again.
            element.ClearValue(UIElement.IsHitTestVisibleProperty);
         }
      }

      private void DisableElementsHitTestPrivate()
      {
         foreach (var element in _getCurrentSlide().Elements)
         {
            element.IsHitTestVisible = false;
         }
      }

      /// <summary>
      /// Departing elements lose any local hit-test value set here.
      /// </summary>
      private void OnElementRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
      {
         foreach (var element in e.Items)
         {
            element.ClearValue(UIElement.IsHitTestVisibleProperty);
         }
      }
      private void OnElementAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
      {
         // Newly added elements take the current hit-test state straight away, even mid-gesture.
         if (_currentHitTestValue)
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
               element.IsHitTestVisible = false;
            }
         }
      }

      private static void SetIsSlideHitTestVisible([NotNull] Slide slide, bool value)
      {
         if (slide == null)
         {
            throw new ArgumentNullException(nameof(slide));
         }
         // True clears the local value, false sets it locally.
         if (value)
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
