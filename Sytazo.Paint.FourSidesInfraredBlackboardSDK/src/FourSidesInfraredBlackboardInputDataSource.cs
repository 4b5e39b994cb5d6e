/*
 * Turns blackboard touch reports into mode input events on the board's current slide. OnTouch
 * moves each report onto the board dispatcher. There it either queues the report, while a drag or
 * main-screen input is in progress, or hands it to OnTouchImpl. Queued reports are replayed when
 * the filter or the drag operation signals completion. OnTouchImpl keeps per-id state to pair
 * downs with ups, to add a missing down and to switch the blackboard between pen and eraser. Start
 * and Stop gate the whole path.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public class FourSidesInfraredBlackboardInputDataSource : IModeInputSource, IModeHitTestProvider
    {
        private readonly double _width;
        private readonly double _height;
        private readonly double _widthOffset;
        private readonly double _heightOffset;
        private readonly BlackboardFilter _blackboardFilter;
        private readonly Board _board;
        private readonly IBlackboard _blackboard;

        private bool _isRecording;
        /// <summary>
        /// Keyed by touch id: whether the contact is down, whether it began as an eraser, and its
        /// last normalized position and region, which Stop needs in order to release it.
        /// </summary>
        private readonly Dictionary<int, (bool isDown, bool isEraser, double x, double y, TouchRegion touchRegion)> _touchStatusDic =
            new Dictionary<int, (bool isDown, bool isEraser, double x, double y, TouchRegion touchRegion)>();
        private readonly Queue<TouchEventArgs> _inputQueue = new Queue<TouchEventArgs>();

        public FourSidesInfraredBlackboardInputDataSource(IBlackboard blackboard, BlackboardFilter filter)
        {
            _blackboard = blackboard;
            _board = blackboard.Board;
            _blackboardFilter = filter;
            _width = this.Slide.Width;
            // Sizes are read once, from the slide that is current at construction. Example: a
            // 1080-high slide gives _height 1080 / 840 * 714 = 918 and _heightOffset 918 / 21 ≈
            // 43.7, and a 1920-wide slide gives _widthOffset 60.
            _height = this.Slide.Height / 840 * 714;
            _widthOffset = _width / 32;
            _heightOffset = 1.0 / 21 * _height;
            _blackboardFilter.InputCompleted += OnInputCompleted;
            if (_blackboard.DragElementModeOperation != null)
            {
                _blackboard.DragElementModeOperation.DragCompleted += OnInputCompleted;
            }
        }

        public event ModeInputEventHandler InputDown;

        public event ModeInputEventHandler InputMove;

        public event ModeInputEventHandler InputHover;

        public event ModeInputEventHandler InputUp;

        public Slide Slide => _board.CurrentSlide;
        public Element Element => null;
        public void OnTouch(TouchEventArgs e)
        {
            _board.Dispatcher.InvokeAsync(() =>
            {
                // Queue while a drag is active. Also queue while main-screen input runs, unless
                // this is a pen touch in writing-pen mode with eraser mode not active; such
                // touches go straight through.
                if(_blackboard.DragElementModeOperation?.IsDragging == true ||
                _blackboardFilter.IsMainScreenFirstInputing == true &&
                !(_board.Mode is WritingPenMode && !(_blackboardFilter.ActiveMode is EraserMode) && !IsEraser(e)))
                {
                    _inputQueue.Enqueue(e);
                    return;
                }

                OnTouchImpl(e);

            });
        }

        private void OnInputCompleted(object sender, EventArgs e)
        {
            if(_inputQueue.Count > 0)
            {
                // The queue is copied and cleared before the replay. The replay runs at Background
                // priority and skips the queueing test in OnTouch.
                List<TouchEventArgs> copyInput = _inputQueue.ToList();
                _inputQueue.Clear();
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    foreach (var t in copyInput)
                    {
                        OnTouchImpl(t);
                    }
                }, DispatcherPriority.Background);
            }
        }

        private void OnTouchImpl(TouchEventArgs e,bool ignoreRecordingStatus = false)
        {
            // Stop passes ignoreRecordingStatus so it can still release contacts after recording
            // has been turned off.
            if (!_isRecording && !ignoreRecordingStatus)
            {
                return;
            }

            // Each board half spans half the slide width minus the margin. Example with _width
            // 1920: realWidth is 900, so left X 0.5 maps to 0.5*900+60 = 510 and right X 0.5 maps
            // to 1.5*900+60 = 1410.
            var realWidth = _width / 2 - _widthOffset;
            var realX = (e.Region == TouchRegion.LeftBoard ?
                    e.X * realWidth : (e.X + 1) * realWidth) + _widthOffset;
            var realY = e.Y * _height + _heightOffset;
            var realPoint = new Point(realX, realY);
            if (e.TouchStatus == TouchStatus.MOVE)
            {
                // A move for an id that is not down first adds a synthetic down. Handlers then see
                // a down before the move, and the entry read below exists.
                if (!_touchStatusDic.ContainsKey(e.ID) || !_touchStatusDic[e.ID].isDown)
                {
                    OnTouchImpl(new TouchEventArgs(e.X, e.Y, e.W, e.H, e.Region, e.ID, TouchStatus.DOWN));
                }
                InputMove?.Invoke(this, CreateModeInputEventArgs(e.ID, realPoint));
                _touchStatusDic[e.ID] = (true, _touchStatusDic[e.ID].isEraser, e.X, e.Y, e.Region);
            }
            else if (e.TouchStatus == TouchStatus.DOWN)
            {
                bool isEraser = IsEraser(e);
                // TouchStatus gives DOWN and UP the same value, so a DOWN for an id that is
                // already down is handled as its release.
                if (_touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].isDown)
                {
                    InputUp?.Invoke(this, CreateModeInputEventArgs(e.ID, realPoint));
                    _touchStatusDic[e.ID] = (false, false, e.X, e.Y, e.Region);
                    if (isEraser)
                    {
                        _blackboard.EndEnsureEraserMode();
                    }
                    else
                    {
                        _blackboard.EndEnsurePenMode();
                    }
                    return;
                }

                if (isEraser)
                {
                    // An eraser starts only when no other contact is down. Otherwise the large
                    // contact is demoted to a pen and recorded as one.
                    if (!_touchStatusDic.Any(t => t.Value.isDown))
                    {
                        _blackboard.StartEnsureEraserMode();
                    }
                    else
                    {
                        isEraser = false;
                        _blackboard.StartEnsurePenMode();
                    }
                }
                else
                {
                    _blackboard.StartEnsurePenMode();
                }
                InputDown?.Invoke(this, CreateModeInputEventArgs(e.ID, realPoint));

                _touchStatusDic[e.ID] = (true, isEraser, e.X, e.Y, e.Region);
            }
            
        }

        public void Start()
        {
            _isRecording = true;
        }

        public void Stop()
        {
            _isRecording = false;
            _inputQueue.Clear();
            // Each contact still down gets a synthetic DOWN, which the release branch turns into
            // InputUp plus the matching End call. The list copy is needed because that branch
            // writes to the dictionary while the loop runs.
            var historyPress = _touchStatusDic.Where(x => x.Value.isDown).ToList();
            foreach (var item in historyPress)
            {
                OnTouchImpl(new TouchEventArgs(item.Value.x, item.Value.y, 0, 0, item.Value.touchRegion, item.Key, TouchStatus.DOWN),true);
            }
            _touchStatusDic.Clear();
        }

        private bool IsEraser(TouchEventArgs e)
        {
            // For a new down, contact area decides: W*H above 3000 means eraser. Example: 60 by 60
            // gives 3600, an eraser; 40 by 40 gives 1600, a pen. Later reports reuse the flag
            // stored at the down.
            if (e.TouchStatus == TouchStatus.DOWN)
            {
                if(_touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].isDown)
                {
                    return _touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].isEraser;
                }
                else
                {
                    return e.W * e.H > 3000;
                }
            }
            else
            {
                return _touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].isEraser;
            }
        }

        private ModeInputEventArgs CreateModeInputEventArgs(int id,Point position)
        {
            var e = ModeInputEventArgs.FromDeviceInput(new DeviceInputEventArgs(id, position));
            // The source answers hit tests itself, so handlers are pointed back to it.
            e.HitTestProvider = this;
            return e;
        }

        public void Attach(UIElement eventSource, Func<UIElement> getContainer = null)
        {
        }

        public void Detach()
        {
        }
    }
}
