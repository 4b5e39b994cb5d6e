/*
 * Turns pointer input into erasing sessions on the current slide and passes each step to a set of
 * eraser handlers. A session opens on the first move. Short stroke segments go to every handler
 * while the tracked device moves. After the last device lifts, completion waits 70 ms: a quick
 * nearby touch rejoins the stroke, and a touch elsewhere opens a new section in the same session.
 * Completion merges every handler's operation into one undo entry and removes the eraser visual,
 * while switching the mode off cancels an open session instead. The handler list, the pending
 * points and the session flag are shared by every step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks;

public class EraserMode : Mode, IEraserMode
{
    /// <summary>
    /// Wait after the last lift before CompleteErasingSession runs; a touch arriving in this window
    /// still belongs to the open session.
    /// </summary>
    private const double _delayInMilliseconds = 70;

    private EraserSettings? _eraserSettings;

    [CanBeNull]
    private EraserSettings? EraserSettings
    {
        get => _eraserSettings;
        set => _eraserSettings = value;
    }

    private EraserGestureSettings? _eraserGestureSettings;

    private EraserGestureSettings? EraserGestureSettings
    {
        get => _eraserGestureSettings;
        set => _eraserGestureSettings = value;
    }

    private TraceSettings? _traceSettings;

    private TraceSettings? TraceSettings
    {
        get => _traceSettings;
        set => _traceSettings = value;
    }

    private InkBoardSettings? _inkBoardSettings;

    private InkBoardSettings? InkBoardSettings
    {
        get => _inkBoardSettings;
        set => _inkBoardSettings = value;
    }

    /// <summary>
    /// Pending points of the current section; each flush keeps only its last point, so the first
    /// item is where the next segment starts.
    /// </summary>
    private readonly List<Point> _pointsOnce = [];

    /// <summary>
    /// Id of the device driving the eraser; null between a lift and the next accepted touch, which
    /// OnDeviceMove takes as the cue to start or restart.
    /// </summary>
    private int? _currentDevice;
    /// <summary>
    /// Session start time, against which UpdateEraserSizeByTouchPoint checks its size-adjusting
    /// window.
    /// </summary>
    private DateTime _timeInSecondLevel;
    /// <summary>
    /// True from StartErasing until completion or cancel; a new touch while it is true restarts a
    /// section instead of opening a new session.
    /// </summary>
    private bool _erasingSessionHasStarted;

    private readonly DispatcherTask _erasingCompletionDispatcherTask;

    /// <summary>
    /// Empty outside a session, so both Delegate overloads do nothing until StartErasing fills it.
    /// </summary>
    private IList<EraserHandler> _eraserHandlers;

    private FrameworkElement? _eraserVisual;

    private Size _eraserSize;

    /// <summary>
    /// Ink scale captured at each new touch; ContinueErasing flushes a segment once the pointer
    /// moves more than three times this far.
    /// </summary>
    private double _inkScaleInLastMove = 1;


    public EraserMode() : base(new ModeSettings(false, false))
    {
        _erasingCompletionDispatcherTask = new DispatcherTask(_delayInMilliseconds, CompleteErasingSession);
    }


    protected override void OnDeviceDown(ModeInputEventArgs e)
    {
        // Reattach is tried only when no device is tracked, a device lifted earlier, and the
        // session is still open.
        if (!(_currentDevice != null || _legacyDevice == null || !_erasingSessionHasStarted))
        {
            var distance = (e.Position - _legacyDevice.DeathPosition).Length;
            var contentScale = Board.GetContentScale(this.CurrentSlide); //考虑缩放情况
            // The gap is scaled by the slide content scale, e.g. 150 units at scale 2 gives 300,
            // under the 400 limit.
            distance *= contentScale;

            const double minMovement = 400; //手指误差大约在30像素左右，两个部位大致为50左右，容错处理
            // Only a single active device may take over, and the earlier lift must also pass
            // IsWithin(100).
            var isInSameLocation = GetDeviceCount() == 1 && distance < minMovement;
            var isInTime = _legacyDevice.DeathTime.IsWithin(100);
            if (isInSameLocation && isInTime)
            {
                _timeInSecondLevel = default; //只有机遇合适的时机才更新此值才有意义
                // The new touch becomes the tracked device and pending completion stops, so the
                // move call below continues the same section with no break.
                _currentDevice = e.Id;
                _erasingCompletionDispatcherTask.Stop();
            }
        }

        // Cleared whether or not it matched, so a lifted device can be taken over at most once.
        _legacyDevice = null;

        // This class's move handler is called here on purpose, so a fresh touch goes straight into the
        // start or restart path below without waiting for its first move.
        OnDeviceMove(e);
    }

    protected override void OnDeviceMove(ModeInputEventArgs e)
    {
        if (_currentDevice == null)
        {
            // A zero or negative scale falls back to 1, keeping the segment threshold positive.
            _inkScaleInLastMove = InkBoardSettings.InkScale > 0 ? InkBoardSettings.InkScale : 1;
            if (!_erasingSessionHasStarted)
            {
                StartErasing(e);
            }
            else
            {
                RestartErasing(e);
            }
        }
        else if (_currentDevice == e.Id)
        {
            // Moves from other devices are ignored while one is tracked.
            ContinueErasing(e);
        }
    }

    protected override void OnDeviceUp(ModeInputEventArgs e)
    {
        // Only the tracked device's lift ends the stroke; its final position is erased first, then
        // recorded for a possible reattach.
        if (_currentDevice == e.Id)
        {
            ContinueErasing(e);
            _legacyDevice = new LegacyDevice
            {
                Id = e.Id,
                DeathPosition = e.Position,
                DeathTime = DateTime.Now
            };
            _currentDevice = null;
        }

        // 当用指多点触摸擦除时，部分次要多点上报有问题导致出现了卡开始但不结束的现象
        // 测试发现触控时底层上报的PointUpEvent没有过高按下数量的判断而导致顶层被接收到
        // 从框架层依据IsMainPoint与MainPointId属性的判断被进行了处理了但对这个Mode没有进行处理
        // 此修改是为了修复这个现象
        if (GetMainDeviceId() == null)
        {
            // The countdown starts only when no main device remains, and each such lift restarts
            // it from 70 ms.
            _erasingCompletionDispatcherTask.Restart();
        }
    }

    protected override void OnSwitchOn()
    {
        InitSettings();

        _currentDevice = null;
        _timeInSecondLevel = default;
        _erasingSessionHasStarted = false;

        _pointsOnce.Clear();

        // Handlers from an earlier session are dropped, so nothing is forwarded until the next
        // StartErasing.
        _eraserHandlers = _EmptyReadOnlyList;

        _legacyDevice = null;
    }

    protected override void OnSwitchOff()
    {
        base.OnSwitchOff();

        // The completion timer is stopped too, so a pending completion cannot fire after the
        // cancel.
        if (_erasingSessionHasStarted)
        {
            _erasingSessionHasStarted = false;
            CancelErasingSession();
            _erasingCompletionDispatcherTask.Stop();
        }

        // 每次的Visual只在会话开始时添加，会话结束时移除
        RemoveEraserVisual();
    }

    private void InitSettings()
    {
        var board = this.GetBoard();
        if (board == null)
        {
            // Without a board the settings keep whatever values they already held.
            return;
        }

        EraserSettings = board.GetSettings<EraserSettings>();
        EraserGestureSettings = board.GetSettings<EraserGestureSettings>();
        TraceSettings = board.GetSettings<TraceSettings>();
        InkBoardSettings = board.GetSettings<InkBoardSettings>();
    }

    #region Erasing

    private void ContinueErasing(ModeInputEventArgs e)
    {
        var currentPoint = e.Position;

        MoveEraserVisual(currentPoint);

        // 每次只用最前和最后的点
        if ((currentPoint - _pointsOnce.First()).Length > 3 * _inkScaleInLastMove)
        {
            // Each segment has exactly two points, the previous end and the current point. With
            // pending [(0,0)], scale 1 and a move to (4,0): 4 > 3, handlers get [(0,0),(4,0)] and
            // the list becomes [(4,0)]; a move to (2,0) would only move the visual.
            _pointsOnce.Add(currentPoint);
            var lastPoint = _pointsOnce.Last();
            this.Delegate(h => h.EraseCore(_pointsOnce));
            _pointsOnce.Clear();
            _pointsOnce.Add(lastPoint);
        }

        // Touch area may change the size mid-stroke, in which case SetEraserSize splits the
        // section.
        UpdateEraserSizeByTouchPoint(e);
    }

    private void StartErasing(DeviceInputEventArgs args)
    {
        this.CurrentSlide.RaiseEvent(new ErasingStartingRoutedEventArgs(ErasingEvents.ErasingStartingEvent));
        // Stopping here covers a completion still pending from an earlier session.
        _erasingCompletionDispatcherTask.Stop(); //因为强制完成是可能的，所以此处要进行必要的取消。
        _erasingSessionHasStarted = true;

        _timeInSecondLevel = DateTime.Now;
        // A fresh handler set for each session.
        _eraserHandlers = CreateEraserHandlers();
        // The main device id, when there is one, wins over this event's device.
        _currentDevice = GetMainDeviceId() ?? args.Id;

        // The configured size, else the default, reaches every handler before any section starts.
        _eraserSize = EraserSettings?.GetEraserSize() ?? EraserSettings.DefaultEraserSize;
        this.Delegate(h =>
        {
            h.EraserSize = _eraserSize;
        });

        _pointsOnce.Clear();

        // Runs while the point list is empty, so a touch-area size only updates the handlers and
        // does not split a section.
        UpdateEraserSizeByTouchPoint(args);
        this.Delegate(h => h.OnErasingStarted());

        _pointsOnce.Add(args.Position);
        this.Delegate(h => h.OnErasingSectionStarted(args.Position));

        this.CurrentSlide.RaiseEvent(new ErasingStartedRoutedEventArgs(ErasingEvents.ErasingStartedEvent));

        // Erases at the press point with a one-point list, before any movement.
        this.Delegate(h => h.EraseCore(_pointsOnce));
    }

    // 下面是状态二（重新开始区段）

    private void RestartErasing(DeviceInputEventArgs args)
    {
        // Remaining points are flushed and the old section closed; the new section belongs to the
        // same session, so completion still merges both into one undo entry.
        _erasingCompletionDispatcherTask.Stop();

        //此Delegate实验了没有判断IsEnabled的情况，多点起始点足够接近，可以认为是一个点起始
        if (_pointsOnce.Any())
        {
            this.Delegate(h => h.EraseCore(_pointsOnce));
            _pointsOnce.Clear();
        }

        this.Delegate(h => h.OnErasingSectionCompleted());

        this.CurrentSlide.RaiseEvent(new ErasingStartingRoutedEventArgs(ErasingEvents.ErasingStartingEvent));
        _currentDevice = GetMainDeviceId() ?? args.Id;
        _pointsOnce.Clear();
        _pointsOnce.Add(args.Position);

        MoveEraserVisual(args.Position);

        this.Delegate(h => h.OnErasingSectionStarted(args.Position));

        this.CurrentSlide.RaiseEvent(new ErasingStartedRoutedEventArgs(ErasingEvents.ErasingStartedEvent));

        UpdateEraserSizeByTouchPoint(args);

        this.Delegate(h => h.EraseCore(_pointsOnce));
    }

    /// <summary>
    /// The last lifted tracked device, kept for the reattach test in OnDeviceDown.
    /// </summary>
    private class LegacyDevice
    {
        public int Id { get; set; }

        public DateTime DeathTime { get; set; }

        public Point DeathPosition { get; set; }
    }

    private LegacyDevice? _legacyDevice;

    #endregion
 
    #region EraserVisual

    private void SetEraserSize(Size size)
    {
        // Differences within 1e-5 are ignored, so tiny size jitter does not split sections.
        if (!Nearly.Equals(_eraserSize, size, 1e-5))
        {
            _eraserSize = size;
            this.Delegate(h => { h.EraserSize = size; });

            // With points pending, the current section is closed and a new one starts at the last
            // point, so each section is erased at one size.
            if (_pointsOnce.Any())
            {
                var lastPoint = _pointsOnce.Last();

                this.Delegate(h => h.EraseCore(_pointsOnce)); // 将已经按下的点补足
                _pointsOnce.Clear();
                this.Delegate(h => h.OnErasingSectionCompleted());

                _pointsOnce.Add(lastPoint);

                this.Delegate(h =>
                {
                    h.EraserSize = size; //为新的区段重新设置一次EraserSize
                    h.OnErasingSectionStarted(lastPoint);
                });
            }
            else
            {
                this.Delegate(h => { h.EraserSize = size; });
            }
        }
    }

    private void UpdateEraserSizeByTouchPoint(DeviceInputEventArgs args)
    {
        var eraserGestureSettings = EraserGestureSettings;

        // Runs only when touch-area sizing is switched on.
        if (eraserGestureSettings is not { AdjustEraserSizeByTouchArea: true })
        {
            return;
        }

        // A null duration lets the size adjust for the whole session.
        var toleranceTime = eraserGestureSettings.EraserSizeAdjustingDurationInMilliseconds;
        if (toleranceTime != null)
        {
            var isInTime = _timeInSecondLevel.IsWithin(toleranceTime.Value);
            if (!isInTime)
            {
                return;
            }
        }

        // A null result keeps the current size.
        var size = eraserGestureSettings.GetEraserSizeAlgorithm(args, this);

        if (size == null)
        {
            return;
        }

        SetEraserSize(size.Value);
    }

    private void MoveEraserVisual(Point point)
    {
        var eraserSize = _eraserSize;

        if (_eraserVisual == null)
        {
            // Built on the first move after each removal. The fallback Border gets a
            // TranslateTransform because the code below casts RenderTransform to that type, which
            // a visual from settings must also carry.
            _eraserVisual = this.GetBoard()?.GetSettings<EraserSettings>()?.CreateEraserVisual(eraserSize) ?? new Border { RenderTransform = new TranslateTransform() };
            _eraserVisual.Opacity = 0;

            // Fades in from 0 to 1 over 200 ms.
            var animation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200)));
            _eraserVisual.BeginAnimation(UIElement.OpacityProperty, animation);

            this.CurrentSlide.AddUtilities(_eraserVisual);
        }

        if (!Equals(_eraserVisual.Width, eraserSize.Width) || !Equals(_eraserVisual.Height, eraserSize.Height))
        {
            _eraserVisual.Width = eraserSize.Width;
            _eraserVisual.Height = eraserSize.Height;
        }

        var tf = (TranslateTransform)_eraserVisual.RenderTransform;
        // Before layout ActualWidth is 0, so the set Width is used. A 40 by 40 visual at (100,100)
        // gets offset (80,80), which centres it on the point.
        var width = Equals(_eraserVisual.ActualWidth, 0.0) ? _eraserVisual.Width : _eraserVisual.ActualWidth;
        var height = Equals(_eraserVisual.ActualHeight, 0.0) ? _eraserVisual.Height : _eraserVisual.ActualHeight;
        tf.X = point.X - width / 2;
        tf.Y = point.Y - height / 2;
    }

    private void RemoveEraserVisual()
    {
        if (_eraserVisual != null)
        {
            this.CurrentSlide?.RemoveUtilities(_eraserVisual);
        }

        // Cleared so the next MoveEraserVisual builds and adds a new one.
        _eraserVisual = null;
    }

    #endregion

    #region Completion

    // 下面是状态三（完成操作）
    // 这个状态比较复杂，正常完成操作时要：
    // （1）将当前擦除操作的状态和数据打包为一个Operation，输出到上一步里（见状态二）
    // （2）清除状态
    // （3）通知Eraser接下来它将处于无效操作切换状态（以允许Eraser做一些自定义的处理）
    // 而强制终止操作时要：
    // （1）将当前的操作状态丢弃不做保留
    // （2）清除状态
    // （3）通知Eraser接下来它将处于无效操作切换状态（以允许Eraser做一些自定义的处理）

    //如果不是强制完成，则会延迟一段时间后调用此方法
    private void CompleteErasingSession()
    {
        // Runs from the dispatcher task after the delay, or not at all if a new touch stopped it.
        var slide = this.CurrentSlide;
        this.Delegate(h => h.OnErasingSectionCompleted());
        // ToArray drives the lazy Delegate overload; null results and throwing handlers are left
        // out.
        var opers = Delegate(h => h.OnErasingCompleted()).Where(x => x != null).ToArray();
        if (opers.Any() && slide != null)
        {
            // All handlers' operations become one undo step, and only when at least one exists and
            // a slide is present.
            Board.GetUndoRedoProvider(slide)
                ?.Insert(new ElementCombinationOperation(slide, opers));
        }

        RemoveEraserVisual();
        _erasingSessionHasStarted = false;

        InkTracer.LogTracer.Debug("Erasing complete.", "[EraserMode]");
        ErasingCompleted?.Invoke(this, new ErasingCompletedEventArgs(false));
        slide?.RaiseEvent(new ErasingCompletedRoutedEventArgs(ErasingEvents.ErasingCompletedEvent));
    }

    private void CancelErasingSession()
    {
        // Nothing is recorded for undo; listeners get IsCanceled true.
        this.Delegate(h => h.OnErasingCanceled());
        RemoveEraserVisual();
        var slide = this.CurrentSlide;
        ErasingCompleted?.Invoke(this, new ErasingCompletedEventArgs(true));
        slide.RaiseEvent(new ErasingCanceledRoutedEventArgs(ErasingEvents.ErasingCanceledEvent));
        _erasingSessionHasStarted = false;
    }

    public event EventHandler<ErasingCompletedEventArgs>? ErasingCompleted;


    #endregion
   
    #region 内部

    private static readonly IList<EraserHandler> _EmptyReadOnlyList = new List<EraserHandler>();

    /// <summary>
    /// Called once per session by StartErasing; with the default set, every Delegate call reaches
    /// the ink handler first, then the mask handler.
    /// </summary>
    protected virtual EraserHandler[] CreateEraserHandlers()
    {
        var currentSlide = CurrentSlide;

        var inkEraser = new InkEraserHandler(currentSlide);
        var maskEraser = new MaskEraserHandler(currentSlide);

        var eraserHandlers = new EraserHandler[]
        {
            inkEraser,
            maskEraser
        };

        return eraserHandlers;
    }

    private void Delegate(Action<EraserHandler> func)
    {
        foreach (var eraserHandler in _eraserHandlers)
        {
            try
            {
                // Every handler is flagged before every call.
                eraserHandler.CanActivateEventHelper = true; // 当启动擦除操作时，EraserHandler通过IsEnable启用擦除测试之用
                func.Invoke(eraserHandler);
            }
            catch (Exception e)
            {
                // Logged and swallowed, so one failing handler does not stop the others.
                InkTracer.LogTracer.Error(e);
            }
        }
    }

    /// <summary>
    /// 因为方法内可能包含yield语句，所以此方法应该延迟执行
    /// </summary>
    private IEnumerable<T> Delegate<T>(Func<EraserHandler, T> func)
    {
        foreach (var eraserHandler in _eraserHandlers)
        {
            T value;

            try
            {
                // Handlers run only as the result is enumerated, and again on each enumeration; a
                // throwing handler contributes no item.
                value = func.Invoke(eraserHandler);
            }
            catch (Exception e)
            {
                InkTracer.LogTracer.Error(e);
                continue;
            }

            yield return value;
        }
    }

    private const double _widthScale = 1;

    [Obsolete("这个属性不再使用。设置了也没有任何效果")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public double SizeScale { set; get; } = _widthScale;

    #endregion
}

/// <summary>
/// Passed with IsCanceled false by CompleteErasingSession and true by CancelErasingSession.
/// </summary>
public class ErasingCompletedEventArgs : EventArgs
{
    public ErasingCompletedEventArgs(bool isCanceled)
    {
        IsCanceled = isCanceled;
    }

    public bool IsCanceled { get; private set; }
}
