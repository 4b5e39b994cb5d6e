/*
 * Turns normalized touches from the two infrared boards into mode input events on the board's
 * current slide. Each touch is moved to the dispatcher first. While the filter reports main-screen
 * input, it is queued unless it is pen writing, and the queue is replayed when the filter raises
 * InputCompleted. Per-ID state in the status dictionary turns the device's MOVE/DOWN statuses into
 * down, move and up events, chooses pen or eraser when a contact starts, and lets Stop release
 * contacts that are still down. Start must be called before touches are processed, and each
 * handled event is also reported through InputNotify.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class FourSidesInfraredBlackboardInputDataSource : IModeInputSource, IModeHitTestProvider
    {
        private double _width;
        private double _height;
        private double _widthOffset;
        private double _heightOffset;
        private BlackboardFilter _blackboardFilter;
        private Board _board;
        /// <summary>
        /// Keyed by touch ID. hackHover is true between a raised InputDown and its InputUp,
        /// isEraser is fixed when the contact goes down, and x, y and region keep the last
        /// normalized position so Stop can release the contact there.
        /// </summary>
        private Dictionary<int, (bool hackHover, bool isEraser, double x, double y, TouchRegion region)> _touchStatusDic = new Dictionary<int, (bool hackHover, bool isEraser, double x, double y, TouchRegion region)>();
        private Blackboard _blackboard;
        private bool _isRecording;
        private Queue<TouchEventArgs> _inputQueue = new Queue<TouchEventArgs>();

        public FourSidesInfraredBlackboardInputDataSource(Blackboard blackboard, BlackboardFilter filter)
        {
            _blackboard = blackboard;
            _board = blackboard.Board;
            Slide = _board.CurrentSlide;
            _blackboardFilter = filter;
            _width = Slide.Width;
            // Example for a 1920x1080 slide: _height = 1080 / 840 * 714 = 918, _widthOffset = 60,
            // and _heightOffset = 5 / 105 * 918 ≈ 43.7.
            _height = (double)Slide.Height / 840 * 714;
            _widthOffset = (_width / 32);
            _heightOffset = ((double)5 / 105) * _height;
            // 恢复队列
            _blackboardFilter.InputCompleted += OnInputCompleted;
        }

        public event ModeInputEventHandler InputDown;
        public event ModeInputEventHandler InputMove;
        public event ModeInputEventHandler InputHover;
        public event ModeInputEventHandler InputUp;
        public event EventHandler<InputNotifyDataEventArgs> InputNotify;

        public Slide Slide { get; }

        public Element Element => null;

        public void OnTouch(TouchEventArgs e)
        {
            // Handling is posted to the dispatcher, so the queue, the status dictionary and the
            // raised events are used from that thread for touch handling.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Queue only while main-screen input is in progress, unless the board is in
                // WritingPenMode, the active mode isn't EraserMode and the touch isn't an eraser
                // touch. Such pen touches pass straight through.
                if (_blackboardFilter.IsMainScreenFirstInputing
                    && !(_board.Mode is WritingPenMode
                    && !(_blackboardFilter.ActiveMode is EraserMode)
                    && !IsEraser(e)))
                {
                    _inputQueue.Enqueue(e);
                }
                else
                {
                    OnTouchImpl(e);
                }
            });
        }

        private void OnInputCompleted(object sender, EventArgs e)
        {
            // The queue is copied and cleared before dispatch, so touches that arrive during the
            // replay queue anew. The replay runs at Background priority and still passes the
            // recording check.
            List<TouchEventArgs> copyInput;
            if (_inputQueue.Count > 0 )
            {
                copyInput = _inputQueue.ToList();
                _inputQueue.Clear();
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    foreach (var input in copyInput)
                    {
                        OnTouchImpl(input);
                    }
                }, DispatcherPriority.Background);
            }           
        }

        private void OnTouchImpl(TouchEventArgs e, bool ignoreRecoringStatus = false)
        {
            if (!_isRecording && !ignoreRecoringStatus)
            {
                return;
            }
            // Each board spans half the slide minus the side margin. With width 1920 (offset 60,
            // half-width 900), left X=0 gives 60 and left X=1 gives 960. Right X=0 gives 960 and
            // right X=1 gives 1860, so the two boards sit side by side.
            double handredWidth = _width / 2 - _widthOffset;
            double doublex = (e.Region == TouchRegion.LeftBoard) ? (e.X * handredWidth) : ((e.X + 1) * handredWidth);
            double x = doublex + _widthOffset;
            double y = e.Y * _height + _heightOffset;

            var position = new Point(x, y);
            if (e.TouchStatus == TouchStatus.MOVE)
            {
                // A MOVE for an unknown or released ID first goes through a synthesized DOWN. That
                // call creates the dictionary entry that the isEraser read below depends on.
                if (!_touchStatusDic.ContainsKey(e.ID) || !_touchStatusDic[e.ID].Item1)
                {
                    var downEvent = new TouchEventArgs(e.X, e.Y, e.W, e.H, e.Region, e.ID, TouchStatus.DOWN);
                    OnTouchImpl(downEvent);
                }

                InputMove?.Invoke(this, CreateModeInputEventArgs(e.ID, position));
                _touchStatusDic[e.ID] = (true, _touchStatusDic[e.ID].isEraser, e.X, e.Y, e.Region);
                NotifyInput(e, "move");
            }
            else if (e.TouchStatus == TouchStatus.DOWN)
            {
                bool isEraser = IsEraser(e);
                // A DOWN for an ID that is already down is handled as its release. NotifyInput
                // runs before the entry is reset so that IsEraser still reads the stored isEraser
                // for the notification.
                if (_touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].Item1)
                {
                    InputUp?.Invoke(this, CreateModeInputEventArgs(e.ID, position));
                    NotifyInput(e, "up");
                    _touchStatusDic[e.ID] = (false, false, e.X, e.Y, e.Region);
                    if (isEraser)
                    {
                        _blackboard.EndEnsureEraserMode();
                    }
                    else
                    {
                        _blackboard.EndEnsurePenMode();
                    }
                }
                else
                { 
                    if (isEraser)
                    {
                        // An eraser is started only if no other contact is down. Otherwise a wide
                        // contact is forced to pen, and that choice is stored for its later
                        // events.
                        if (!_touchStatusDic.Any(x => x.Value.hackHover))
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

                    InputDown?.Invoke(this, CreateModeInputEventArgs(e.ID, position));
                    _touchStatusDic[e.ID] = (true, isEraser, e.X, e.Y, e.Region);
                    NotifyInput(e, "down");
                }
            }
        }

        private void NotifyInput(TouchEventArgs e, string @event)
        {
            // Maps to 0–1 across both boards: left X is halved, and right X is halved and then
            // shifted by 0.5. For example, right X=0.4 becomes 0.7.
            var NotifyPoint = new Point(e.X / 2, e.Y);
            if (e.Region == TouchRegion.RightBoard)
            {
                NotifyPoint.X += 0.5;
            }
            InputNotify?.Invoke(this, new InputNotifyDataEventArgs() { Data = new InputNotifyData() { Event = @event, ID = e.ID.ToString(), Action = IsEraser(e) ? "erase" : "write", CoordinatePoint = NotifyPoint, Scope = e.Region == TouchRegion.LeftBoard ? Scope.Left : Scope.Right } });
        }

        public void Start()
        {
            _isRecording = true;
        }

        public void Stop()
        {
            _isRecording = false;
            _inputQueue.Clear();
            // Every contact still down gets a synthesized DOWN, which releases it.
            // ignoreRecoringStatus is needed because _isRecording is already false. ToList copies
            // the matches first because OnTouchImpl overwrites dictionary entries during the loop.
            foreach (var item in _touchStatusDic.Where(x=> x.Value.hackHover).ToList())
            {
                OnTouchImpl(new TouchEventArgs(item.Value.x, item.Value.y, 0, 0, item.Value.region, item.Key, TouchStatus.DOWN), ignoreRecoringStatus: true);
            }
            _touchStatusDic.Clear();
        }

        private bool IsEraser(TouchEventArgs e)
        {
            if (e.TouchStatus == TouchStatus.DOWN)
            {
                // For a release DOWN the stored choice wins. For a new contact, an area W*H above
                // 3000 counts as an eraser.
                if (_touchStatusDic.ContainsKey(e.ID) && _touchStatusDic[e.ID].hackHover)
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

        private ModeInputEventArgs CreateModeInputEventArgs(int id, Point position)
        {
            var e = ModeInputEventArgs.FromDeviceInput(new DeviceInputEventArgs(id, position, DeviceType.Touch, DeviceButton.None, null));
            // Setting this instance as HitTestProvider lets consumers of the event use it for hit
            // testing.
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
