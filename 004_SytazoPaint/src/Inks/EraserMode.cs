/*
 * Turns pointer input into a single erasing session that is spread over the eraser handlers. Only
 * one device is followed at a time. Its path is batched into short point runs, each run is passed
 * to every handler's EraseCore, and an eraser visual follows the device on the slide. A session
 * starts with the first input and can be split into sections when a new contact arrives or the
 * eraser size changes. It ends only after a DispatcherTask delay with no main device down, and
 * then all the handlers' operations become one undo entry. Switching the mode off cancels an open
 * session instead of completing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Core;
using Sytazo.Documents;
using Sytazo.Mathematics;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Settings;
using Sytazo.Storage;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;
using DeviceType = Sytazo.Windows.Input.DeviceType;
using Log = Sytazo.IO.Log;

namespace Sytazo.Paint.Inks
{
    public class EraserMode : Mode
    {
        /// <summary>
        /// Delay given to _completeErasingSessionTask. Putting a device down again before it fires
        /// keeps the session open, so quick re-touches join the same undo entry.
        /// </summary>
        private const double CompleteErasingSessionDelayed = 70;

        // EraserMode 支持所有的输入，但是对输入处理有一些限制。
        // EraserMode 仅允许一个触点（触屏）消抹，其他触点忽略。当一个输入过来的时候，如果之前没有触点记录，
        // 那么开始消抹，并且记录此输入的 Id，并且跳过之后非此输入的输入。

        private int? _trackingDeviceId = null;

        /// <summary>
        /// Start of the session, read by UpdateEraserSizeByTouchPoint to limit size adjustment to
        /// the configured window. It is reset to default(DateTime) when a paused stroke is resumed.
        /// </summary>
        private DateTime _erasingStartedTime;

        // 是否进入到了消抹逻辑
        private bool _isErasing;

        /// <summary>
        /// Runs CompleteErasingSession after the delay. It is restarted when a lift leaves no main
        /// device, and stopped whenever erasing starts, restarts or resumes.
        /// </summary>
        private readonly DispatcherTask _completeErasingSessionTask;

        /// <summary>
        /// Handlers that receive every erasing step. This is the empty DumbHandlers from switch-on
        /// until the first session, then the array from CreateEraserHandlers.
        /// </summary>
        private IList<EraserHandler> _handlers;

        /// <summary>
        /// Points not yet handed to EraseCore. After each flush the last point is kept as the start
        /// of the next run, so consecutive runs connect.
        /// </summary>
        private readonly List<Point> _queueingPoints = new List<Point>();

        private static readonly IList<EraserHandler> DumbHandlers = new List<EraserHandler>();

        /// <summary>
        /// Created lazily by MoveEraserVisual and dropped by RemoveEraserVisual when the session
        /// completes or is canceled.
        /// </summary>
        private FrameworkElement _eraserVisual;

        /// <summary>
        /// Size last pushed to the handlers. SetEraserSize compares against it so an unchanged size
        /// does not split the section.
        /// </summary>
        private Size _currentEraserSize;

        /// <summary>
        /// The last tracked device to lift, with its position and time. OnDeviceDown uses it to
        /// treat a quick nearby re-touch as a pause in the same stroke.
        /// </summary>
        private LegacyDevice _legacyDevice;

        /// <summary>
        /// Raised once when a session ends; IsCanceled is true when switching off canceled it.
        /// </summary>
        public event EventHandler<ErasingCompletedEventArgs> ErasingCompleted;

        public double SizeScale { get; set; } = 1;

        public EraserMode()
        {
            IsElementInteractionEnabled = false;
            IsTouchCursorVisible = false;
            _completeErasingSessionTask = new DispatcherTask(CompleteErasingSessionDelayed, CompleteErasingSession);
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Only a new contact while no device is tracked can resume a paused stroke.
            if (!_trackingDeviceId.HasValue)
            {
                // 刚刚抬笔的附近又下笔，认为是笔停顿了，接着消抹
                if (_legacyDevice != null && _isErasing)
                {
                    var distance = (e.Position - _legacyDevice.DeathPosition).Length;
                    distance *= Board.GetContentScale(CurrentSlide);
                    // Resuming needs exactly one device down, a lift within IsWithin(100), and a
                    // distance under 400 after scaling by the slide's content scale. For example,
                    // a lift at (10,10) and a re-touch at (110,10) with scale 2 gives 200, which
                    // resumes.
                    if (GetDeviceCount() == 1 && _legacyDevice.DeathTime.IsWithin(100) && distance < 400)
                    {
                        _erasingStartedTime = default(DateTime);
                        // With the id set, the OnDeviceMove below continues the current section
                        // instead of opening a new one.
                        _trackingDeviceId = e.Id;
                        _completeErasingSessionTask.Stop();
                    }
                }
            }
            // The lifted device is forgotten on any down, so only the very next contact can
            // resume.
            _legacyDevice = null;
            // Down is handled as a move so the first point is erased at once.
            OnDeviceMove(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // _trackingDeviceId 未赋值代表没有笔已下，当前经过的第一个笔点

            if (_trackingDeviceId == null)
            {
                // A first contact starts the session. A later contact while the session is still
                // open closes the current section and starts another.
                if (!_isErasing)
                {
                    StartErasing(e);
                }
                else
                {
                    RestartErasing(e);
                }

                // Requires _handlers to be non-empty, which holds once StartErasing has filled it.
                // Sizes and coordinates are sent as integers scaled by 1000, so a width of 40.5
                // becomes 40500 and anything below 0.001 is truncated.
                var handler = _handlers[0];
                EraseEventHelper.OnEraseStart(
                    this, 
                    new EraseStartEventArgs
                    {
                        CurrentEraser = handler, 
                        Width = (int)(handler.EraserSize.Width * 1000),
                        Height = (int)(handler.EraserSize.Height * 1000),
                        X = (int)(e.Position.X * 1000),
                        Y = (int)(e.Position.Y * 1000),
                        AttachedSlide = CurrentSlide
                    });
            }
            else if (_trackingDeviceId == e.Id)
            {
                // Moves from other devices are ignored while one device is tracked.
                ContinueErasing(e);
            }
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            // Only the tracked device records its final point and lift details; lifts of ignored
            // devices skip this.
            if (_trackingDeviceId == e.Id)
            {
                ContinueErasing(e);
                _legacyDevice = new LegacyDevice
                {
                    Id = e.Id,
                    DeathPosition = e.Position,
                    DeathTime = DateTime.Now,
                };
                _trackingDeviceId = null;
            }

            // Completion is scheduled only when no main device remains. A later contact that
            // starts, restarts or resumes erasing stops the task.
            var mainDeviceId = GetMainDeviceId();
            if (!mainDeviceId.HasValue)
            {
                _completeErasingSessionTask.Restart();
            }
        }

        private void StartErasing(DeviceInputEventArgs args)
        {
            // Order matters here. Handlers get their size before OnErasingStarted, and the first
            // point is erased as a one-point run right after the section opens.
            _completeErasingSessionTask.Stop();

            _isErasing = true;
            _erasingStartedTime = DateTime.Now;
            _handlers = CreateEraserHandlers();
            // The Mode's main device wins over the triggering device when one exists.
            _trackingDeviceId = GetMainDeviceId() ?? args.Id;
            _currentEraserSize =
                GetBoard()?.Settings<EraserSettings>().GetEraserSize() ?? EraserSettings.DefaultEraserSize;
            Delegate(h => h.EraserSize = _currentEraserSize);

            _queueingPoints.Clear();
            UpdateEraserSizeByTouchPoint(args);
            Delegate(h => h.OnErasingStarted());

            _queueingPoints.Add(args.Position);
            Delegate(h => h.OnErasingSectionStarted(args.Position));
            Delegate(h => h.EraseCore(_queueingPoints));

        }

        private void RestartErasing(DeviceInputEventArgs args)
        {
            // Pending points are flushed into the old section and that section is completed before
            // a new one begins at the new contact. The visual moves there before erasing.
            _completeErasingSessionTask.Stop();

            if (_queueingPoints.Any())
            {
                Delegate(h => h.EraseCore(_queueingPoints));
                _queueingPoints.Clear();
            }

            Delegate(h => h.OnErasingSectionCompleted());

            _trackingDeviceId = GetMainDeviceId() ?? args.Id;
            _queueingPoints.Clear();
            _queueingPoints.Add(args.Position);
            MoveEraserVisual(args.Position);
            Delegate(h => h.OnErasingSectionStarted(args.Position));
            UpdateEraserSizeByTouchPoint(args);
            Delegate(h => h.EraseCore(_queueingPoints));
        }

        private void ContinueErasing(ModeInputEventArgs e)
        {
            var position = e.Position;

            MoveEraserVisual(position);

            // Points are batched until the move exceeds 3 from the run's first point. From (0,0),
            // a move to (2,2) at 2.83 is skipped, while (3,3) at 4.24 is added. The run
            // [(0,0),(3,3)] is then erased and the queue restarts at (3,3).
            if ((position - _queueingPoints.First()).Length > 3)
            {
                _queueingPoints.Add(position);
                var lastPoint = _queueingPoints.Last();
                Delegate(h => h.EraseCore(_queueingPoints));
                _queueingPoints.Clear();
                _queueingPoints.Add(lastPoint);
            }

            // 更新 EraserSize
            UpdateEraserSizeByTouchPoint(e);

            // 自动模式下才会发送运动或等待中的消抹事件
            if (e.Source == ModeInputEventArgsSource.Automatically)
            {
                var handler = _handlers[0];
                EraseEventHelper.OnEraseRunning(this, new EraseRunningEventArgs
                {
                    CurrentEraser = handler,
                    X = (int)(e.Position.X * 1000),
                    Y = (int)(e.Position.Y * 1000),
                    Width = (int)(handler.EraserSize.Width * 1000),
                    Height = (int)(handler.EraserSize.Height * 1000),
                    AttachedSlide = CurrentSlide
                });
            }
        }

        private void SetEraserSize(Size size)
        {
            // Sizes are compared with Nearly.Equals, so tiny differences change nothing.
            if (!Nearly.Equals(_currentEraserSize, size))
            {
                _currentEraserSize = size;
                Delegate(h => h.EraserSize = size);

                // A size change splits the section at the last queued point. Pending points are
                // erased with the new size already set, the section is closed, and a new one opens
                // at that same point so the path stays continuous.
                if (_queueingPoints.Any())
                {
                    Point last = _queueingPoints.Last();
                    Delegate(h => h.EraseCore(_queueingPoints));
                    _queueingPoints.Clear();
                    Delegate(h => h.OnErasingSectionCompleted());
                    _queueingPoints.Add(last);
                    Delegate(h =>
                    {
                        h.EraserSize = size;
                        h.OnErasingSectionStarted(last);
                    });
                }
                else
                {
                    Delegate(h => h.EraserSize = size);
                }
            }
        }

        private void UpdateEraserSizeByTouchPoint(DeviceInputEventArgs args)
        {
            var eraserGestureSettings = GetBoard().Settings<EraserGestureSettings>();
            // Returns unchanged if the setting is off, if a window is set and the session started
            // outside it, or if no size can be derived from the touch. A null duration means every
            // point may adjust the size.
            if (!eraserGestureSettings.AdjustEraserSizeByTouchArea)
            {
                return;
            }

            // 如果开始消抹和当前的时间已经超出了调整时间的设置，就不调整了
            var settingsDurationInMilliseconds = eraserGestureSettings.EraserSizeAdjustingDurationInMilliseconds;
            if (settingsDurationInMilliseconds.HasValue && !_erasingStartedTime.IsWithin(settingsDurationInMilliseconds.Value))
            {
                return;
            }

            // 调整消抹区域
            var v = EraserGestureHelper.GetEraserSize(args, CurrentSlide);
            if (!v.HasValue)
            {
                return;
            }

            var eraserSize = v.Value;
            TouchDebugger.Log("ErasingStratergy.UpdateEraserSize: EraserSize=", eraserSize);
            SetEraserSize(eraserSize);
        }

        private void CompleteErasingSession()
        {
            Delegate(h => h.OnErasingSectionCompleted());

            // ToArray forces the lazy Delegate, so every handler's OnErasingCompleted runs here.
            // Null results and throwing handlers are dropped, and the rest are combined into one
            // CombinationOperation so a single undo reverts the whole session.
            IOperation[] operations = Delegate(h => h.OnErasingCompleted()).Where(x => x != null).ToArray();
            if (operations.Any() && CurrentSlide != null)
            {
                Board.GetUndoRedoProvider(CurrentSlide).Insert(new CombinationOperation(operations));
            }

            RemoveEraserVisual();
            _isErasing = false;
            Log.Info($"[{nameof(EraserMode)}] Erasing complete.");

            // 消抹完成事件
            ErasingCompleted?.Invoke(this, new ErasingCompletedEventArgs(false));
        }

        private void CancelErasingSession()
        {
            // Unlike completion, no undo entry is recorded, and listeners get IsCanceled true.
            Delegate(h => h.OnErasingCanceled());
            RemoveEraserVisual();

            // 取消消抹事件
            ErasingCompleted?.Invoke(this, new ErasingCompletedEventArgs(true));
            _isErasing = false;
        }

        private void MoveEraserVisual(Point point)
        {
            var size = _currentEraserSize;
            if (_eraserVisual == null)
            {
                // A visual created by EraserSettings must use a TranslateTransform as
                // RenderTransform because of the cast below; the fallback Border is built with
                // one.
                _eraserVisual = GetBoard()?.Settings<EraserSettings>().CreateEraserVisual(size);
                if (_eraserVisual == null)
                {
                    _eraserVisual = new Border { RenderTransform = new TranslateTransform() };
                }
                _eraserVisual.Opacity = 0;
                // Fades in from 0 to 1 over 200 ms.
                _eraserVisual.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200))));
                CurrentSlide.AddUtilities(_eraserVisual);
            }

            if (!_eraserVisual.Width.Equals(size.Width) || !_eraserVisual.Height.Equals(size.Height))
            {
                _eraserVisual.Width = size.Width;
                _eraserVisual.Height = size.Height;
            }
            var trans = (TranslateTransform)_eraserVisual.RenderTransform;
            // Uses the laid-out size when it is available, and the requested size before the first
            // layout. A 40×40 eraser at (100,100) is translated to (80,80), centering it on the
            // point.
            var w = _eraserVisual.ActualWidth.Equals(0) ? _eraserVisual.Width : _eraserVisual.ActualWidth;
            var h = _eraserVisual.ActualHeight.Equals(0) ? _eraserVisual.Height : _eraserVisual.ActualHeight;
            trans.X = point.X - w / 2;
            trans.Y = point.Y - h / 2;
        }

        private void RemoveEraserVisual()
        {
            // Does nothing without a visual; clearing the field lets the next session create a
            // fresh one.
            if (_eraserVisual != null)
            {
                CurrentSlide.RemoveUtilities(_eraserVisual);
            }

            _eraserVisual = null;
        }

        protected override void OnSwitchOn()
        {
            // Resets all tracking so the next input starts a new session. The empty handler list
            // means no handler is called before StartErasing.
            _trackingDeviceId = null;
            _erasingStartedTime = default(DateTime);
            _isErasing = false;
            _queueingPoints.Clear();
            _handlers = DumbHandlers;
            _legacyDevice = null;
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();

            // An open session is canceled, not completed. The timer is stopped first so a pending
            // completion cannot follow the cancel.
            if (_isErasing)
            {
                _isErasing = false;
                _completeErasingSessionTask?.Stop();
                CancelErasingSession();
            }
        }

        /// <summary>
        /// Each handler gets every step in array order, and _handlers[0] is the one reported in
        /// erase events.
        /// </summary>
        protected virtual EraserHandler[] CreateEraserHandlers()
        {
            EraserHandler[] handlers;

            handlers = new EraserHandler[]
            {
                new InkEraserHandler(CurrentSlide),
                new MaskEraserHandler(CurrentSlide)
            };

            return handlers;
        }

        /// <summary>
        /// Lazy: handlers run only as the result is enumerated. A handler that throws is logged and
        /// yields nothing, so the result can be shorter than _handlers.
        /// </summary>
        private IEnumerable<T> Delegate<T>(Func<EraserHandler, T> func)
        {
            foreach (var i in _handlers)
            {
                T result;
                try
                {
                    result = func(i);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    continue;
                }
                yield return result;
            }
        }

        /// <summary>
        /// Runs at once for each handler and sets CanActivateEventHelper true before each call.
        /// Exceptions are logged so one failing handler does not stop the rest.
        /// </summary>
        private void Delegate(Action<EraserHandler> func)
        {
            foreach (var i in _handlers)
            {
                try
                {
                    i.CanActivateEventHelper = true;
                    func(i);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of the tracked device at lift, read by EraserMode.OnDeviceDown.
    /// </summary>
    internal class LegacyDevice
    {
        public int Id { get; set; }

        public DateTime DeathTime { get; set; }

        public Point DeathPosition { get; set; }
    }

    /// <summary>
    /// IsCanceled is false when raised from CompleteErasingSession and true from
    /// CancelErasingSession.
    /// </summary>
    public class ErasingCompletedEventArgs : EventArgs
    {
        public ErasingCompletedEventArgs(bool isCanceled)
        {
            IsCanceled = isCanceled;
        }

        public bool IsCanceled { get; private set; }
    }
}
