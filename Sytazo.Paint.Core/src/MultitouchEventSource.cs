/*
 * Converts the preview touch events of one UIElement into per-point events and gesture events.
 * Each touch id is kept in _devices. The first touch schedules MultitouchManipulationStarted 120
 * ms later, which also starts a 420 ms auto-finish timer. Each move then raises
 * MultitouchManipulationDelta with the translation, scale and rotation between the previous and
 * current bounds of all points, and restarts the timer. Releases take effect 120 ms late. When the
 * last point goes, AllDevicesReleased and then MultitouchManipulationFinished are raised and the
 * state resets. The timer drives that same release path if no move arrives in time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 用于监听多点触控事件的源。
    /// </summary>
    internal class MultitouchEventSource : IMultitouchEventSource
    {
        #region 功能方法

        /// <summary>
        /// 为集合提供的用于监听事件的元素。
        /// 设置的时候会同时执行注册事件和注销事件的方法，确保不会重复执行注册事件的方法。
        /// </summary>
        public UIElement InnerEventSource
        {
            get { return _innerEventSource; }
            private set
            {
                // Detaching from the old element first keeps the handlers from being attached
                // twice when an element is set again.
                if (_innerEventSource != null)
                    UnregisterEvents();

                // The field is assigned before RegisterEvents because that method subscribes on
                // _innerEventSource and does not read its argument.
                _innerEventSource = value;
                if (_innerEventSource != null)
                    RegisterEvents(_innerEventSource);
            }
        }

        #endregion

        #region 注册和注销触发

        /// <summary>
        /// 为特定的实现监听 <see cref="IMultitouchEventSource"/> 指定的事件。
        /// 非继承类请使用 InnerEventSource 属性进行此操作。
        /// </summary>
        /// <param name="inputElement">要监听事件的元素。</param>
        public virtual void RegisterEvents(UIElement inputElement)
        {
            // An override that calls the base method must set _innerEventSource first; with no
            // element set, nothing is subscribed.
            if (_innerEventSource == null) return;

            _innerEventSource.PreviewTouchDown += PreviewTouchDownHandler;
            _innerEventSource.PreviewTouchMove += PreviewTouchMoveHandler;
            _innerEventSource.PreviewTouchUp += PreviewTouchUpHandler;
        }

        /// <summary>
        /// 退出对某元素事件的监听。
        /// 非继承类请使用 InnerEventSource 属性进行注销事件操作。
        /// </summary>
        public virtual void UnregisterEvents()
        {
            if (_innerEventSource == null) return;

            // Removing a handler that was never added has no effect, so this can run more than
            // once.
            _innerEventSource.PreviewTouchDown -= PreviewTouchDownHandler;
            _innerEventSource.PreviewTouchMove -= PreviewTouchMoveHandler;
            _innerEventSource.PreviewTouchUp -= PreviewTouchUpHandler;
        }

        #endregion

        #region Public Event

        /// <summary>
        /// 单点记录的事件。
        /// </summary>
        public virtual event EventHandler<DeviceEventArgs> TouchCaptured;

        /// <summary>
        /// 单点移动的事件。
        /// </summary>
        public virtual event EventHandler<DeviceEventArgs> TouchMoved;

        /// <summary>
        /// 单点标记释放的事件。
        /// </summary>
        public virtual event EventHandler<DeviceEventArgs> TouchRealeased;

        /// <summary>
        /// 所有设备释放的事件。
        /// </summary>
        public virtual event EventHandler<DeviceEventArgs> AllDevicesReleased;

        /// <summary>
        /// 自动识别为多点触摸事件的事件。
        /// </summary>
        public virtual event EventHandler<MultitouchEventArgs> MultitouchManipulationStarted;

        /// <summary>
        /// 多点数据信息产生变化。
        /// </summary>
        public virtual event EventHandler<MultitouchEventArgs> MultitouchManipulationDelta;

        /// <summary>
        /// 多点手势识别结束，手势状态重置。
        /// </summary>
        public virtual event EventHandler<MultitouchEventArgs> MultitouchManipulationFinished;

        #endregion

        #region Implement Event Handler

        #region Point Record Event Handler

        /// <summary>
        /// 预处理单点按下的事件。
        /// </summary>
        private void PreviewTouchDownHandler(object sender, TouchEventArgs e)
        {
            // Down, move and up all convert the WPF arguments first, so the id and position come
            // from GetTouchDeviceEventArgs.
            RecordTouchDevice(GetTouchDeviceEventArgs(e));
        }

        /// <summary>
        /// 预处理单点移动的事件。
        /// </summary>
        private void PreviewTouchMoveHandler(object sender, TouchEventArgs e)
        {
            TouchDeviceMoving(GetTouchDeviceEventArgs(e));
        }

        /// <summary>
        /// 预处理单点释放的事件。
        /// </summary>
        private void PreviewTouchUpHandler(object sender, TouchEventArgs e)
        {
            ReleaseTouchDevice(GetTouchDeviceEventArgs(e));
        }

        #endregion

        #region Record Action

        /// <summary>
        /// Keyed by TouchDevice.Id, holding the arguments from the first event seen for each point.
        /// </summary>
        private readonly Dictionary<int, DeviceEventArgs> _devices = new Dictionary<int, DeviceEventArgs>();

        /// <summary>
        /// 记录触控信息。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void RecordTouchDevice(DeviceEventArgs e)
        {
            // A repeated id is not added again and does not raise TouchCaptured again. Because
            // moves also pass through here, a move from an unseen id captures that point.
            if (!_devices.ContainsKey(e.DeviceId))
            {
                _devices.Add(e.DeviceId, e);
                RaiseTouchCaptured(e);
            }

            if (!_isMultitouchEventStarted)
            {
                _isMultitouchEventStarted = true;
                // The point list is taken when the delayed task runs, so points that arrive within
                // the 120 ms window are part of Started. The auto-finish timer is created only at
                // that moment.
                Sytazo.Windows.DispatcherTask.Start(MilliSecondesDelay,
                () =>
                {
                    RaiseMultitouchManipulationStarted(GetMultitouchEventArgs(
                       _devices.Select(x => x.Value).ToList()));
                    StartFinishTimer();
                });
            }
        }

        /// <summary>
        /// 处理触控点移动，记录轨迹并计算多点手势的平移、缩放和旋转。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void TouchDeviceMoving(DeviceEventArgs e)
        {
            // Capture runs first, so TouchCaptured precedes TouchMoved for any given point.
            RecordTouchDevice(e);
            RaiseTouchMoved(e);

            // 记录位置信息
            if (_devices.ContainsKey(e.DeviceId))
            {
                _devices[e.DeviceId].RecordTrackPoint(e.Position);
                _devices[e.DeviceId].RecordTrackPointForPreAndCur(e.Position);
            }

            // The auto-finish timer exists only after Started has fired, so no delta precedes it.
            if (_isMultitouchEventStarted && _autoFinishTimer != null)
            {
                // The bounds cover every tracked point, not only the one that moved.
                var points = _devices.Select(x => x.Value.Position).ToList();
                var currentGestureBound = points.GetBound();
                var curCenter = currentGestureBound.GetCenter();
                // On the first delta after a reset the previous bound equals the current one,
                // which gives zero translation.
                if (_lastGestureBound == null)
                    _lastGestureBound = currentGestureBound;     // 无论如何都应该给一个有效的值
                var prevGestureBound = _lastGestureBound.Value;
                var preCenter = prevGestureBound.GetCenter();

                // 如果点的数量发生了变化，比如从一个变成了两个，那么不进行其他操作。
                Vector translation = new Vector();
                double scale = 1;
                double rotation = 0;
                // A change in point count sends an identity delta (zero translation, scale 1,
                // rotation 0) and records the new count, so adding or lifting a finger does not
                // appear as a jump. This includes the first delta, when _currentTouchPointCount is
                // still 0.
                if (points.Count == _currentTouchPointCount)
                {
                    translation = preCenter.GetTranslation(curCenter);
                    // 如果只有一个点，不进行任何缩放
                    if (points.Count > 1)
                    {
                        // Scale is the ratio of the bound diagonals: a 30×40 bound (diagonal 50)
                        // growing to 60×80 (diagonal 100) gives 2. A previous 0×0 bound makes the
                        // denominator zero and the double result non-finite.
                        scale = Math.Sqrt(
                            (currentGestureBound.Width * currentGestureBound.Width + currentGestureBound.Height * currentGestureBound.Height)
                            / (prevGestureBound.Width * prevGestureBound.Width + prevGestureBound.Height * prevGestureBound.Height));

                        // Rotation comes from e.GetRotation over all tracked points; a
                        // single-point move keeps rotation 0 and scale 1.
                        rotation = e.GetRotation(_devices.Select(x => x.Value));
                    }
                }
                else
                    _currentTouchPointCount = points.Count;

                // 触发多点移动事件
                RaiseMultitouchManipulationDelta(GetMultitouchEventArgs(_devices.Select(x => x.Value).ToList(),
                    translation, scale, rotation));

                // 重置边界数据
                _lastGestureBound = currentGestureBound;
                // Restarting the timer makes the gesture auto-finish 420 ms after the last move
                // rather than 420 ms after Started.
                DelayFinishTimer();
            }
        }

        /// <summary>
        /// 释放触控信息。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void ReleaseTouchDevice(DeviceEventArgs e)
        {
            // Removal runs 120 ms after the up event, the same delay that Started uses.
            Sytazo.Windows.DispatcherTask.Start(MilliSecondesDelay,
                () =>
                {
                    // The id check means that releasing the same point twice, for example once
                    // from the timer and once from a real up event, raises TouchRealeased only
                    // once.
                    if (_devices.ContainsKey(e.DeviceId))
                    {
                        _devices[e.DeviceId].ClearRecordTrack();
                        _devices.Remove(e.DeviceId);
                        RaiseTouchRealeased(e);
                    }

                    // This check follows every delayed release, so the reset happens when the last
                    // tracked point is removed. AllDevicesReleased carries the arguments of that
                    // last release, and Finished gets an empty point list because _devices is
                    // already empty.
                    if (_devices.Count == 0)
                    {
                        // 状态复位
                        // 复位事件会一同触发
                        RaiseAllDevicesReleased(e);
                        // The flag is set on the first touch, before the delayed Started fires.
                        if (_isMultitouchEventStarted)
                            RaiseMultitouchManipulationFinished(GetMultitouchEventArgs(
                                                    _devices.Select(x => x.Value).ToList()));
                        _lastGestureBound = null;
                        _isMultitouchEventStarted = false;

                        // 计时器：停止自动结束手势判断计时器
                        StopFinishTimer();
                    }
                });
        }

        #endregion

        #endregion

        #region Private Methods and Member

        private UIElement _innerEventSource;
        /// <summary>
        /// True from the first touch until the last release, so that only one Started is scheduled
        /// per gesture.
        /// </summary>
        private bool _isMultitouchEventStarted;
        /// <summary>
        /// Null between gestures; otherwise holds the bound that the next delta uses as its
        /// previous one.
        /// </summary>
        private SlideRect? _lastGestureBound;
        /// <summary>
        /// Point count seen at the last delta, compared against the current count to detect fingers
        /// added or lifted.
        /// </summary>
        private int _currentTouchPointCount;

        #region Auto Finish Operation

        /// <summary>
        /// 使用内建 _innerEventSource 的时候触发 MultitouchEvent 的时间间隔。
        /// 该数值必须比 <see cref="MilliSecondesAutoFinish"/> 要小。
        /// </summary>
        private const double MilliSecondesDelay = 120;

        /// <summary>
        /// 使用内建 _innerEventSource 的时候自动结束手势的等待时间（毫秒）。
        /// </summary>
        private const double MilliSecondesAutoFinish = 420;

        /// <summary>
        /// 自动判断结束手势的计时器。
        /// </summary>
        private DispatcherTimer _autoFinishTimer;

        /// <summary>
        /// 开始计时，<see cref="MilliSecondesAutoFinish"/> 毫秒后结束手势识别，所有当前的点移除。
        /// </summary>
        private void StartFinishTimer()
        {
            // A timer from an earlier start is stopped and replaced, and the field then refers to
            // the new timer.
            if (_autoFinishTimer != null)
                _autoFinishTimer.Stop();

            _autoFinishTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(MilliSecondesAutoFinish)
            };
            _autoFinishTimer.Tick += (sender, args) =>
            {
                if (_autoFinishTimer != null)
                {
                    _autoFinishTimer.Stop();
                    try
                    {
                        // Release is asynchronous; each delayed release removes its point, and the
                        // last one raises AllDevicesReleased and Finished and resets the state.
                        _devices.ToArray().ForEach(device => ReleaseTouchDevice(device.Value));
                    }
                    catch
                    {
                        // 集合后期被清理掉了，导致的异常。
                        _devices.Clear();
                        _lastGestureBound = null;
                        _isMultitouchEventStarted = false;
                    }
                }
            };
            _autoFinishTimer.Start();
        }

        private void DelayFinishTimer()
        {
            // Stop followed by Start restarts the full 420 ms interval. Before Started there is no
            // timer, so nothing happens.
            if (_autoFinishTimer != null)
            {
                _autoFinishTimer.Stop();
                _autoFinishTimer.Start();
            }
        }

        private void StopFinishTimer()
        {
            if (_autoFinishTimer != null)
            {
                _autoFinishTimer.Stop();
                // Clearing the field also stops delta calculation in TouchDeviceMoving until the
                // next Started creates a new timer.
                _autoFinishTimer = null;
            }
        }

        #endregion

        /// <summary>
        /// 触发 TouchCaptured 事件，获取触控点信息。
        /// </summary>
        private void RaiseTouchCaptured(DeviceEventArgs e)
        {
            Raise(TouchCaptured, e);
        }

        /// <summary>
        /// 触发 TouchMoved 事件，移动触控点信息。
        /// </summary>
        private void RaiseTouchMoved(DeviceEventArgs e)
        {
            Raise(TouchMoved, e);
        }

        /// <summary>
        /// 触发 TouchRealeased 事件，释放触控点信息。
        /// </summary>
        private void RaiseTouchRealeased(DeviceEventArgs e)
        {
            Raise(TouchRealeased, e);
        }

        /// <summary>
        /// 触发 AllDevicesReleased 事件，释放触控点信息。
        /// </summary>
        private void RaiseAllDevicesReleased(DeviceEventArgs e)
        {
            Raise(AllDevicesReleased, e);
        }

        /// <summary>
        /// 触发 MultitouchManipulationStarted 事件，多点识别完成。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void RaiseMultitouchManipulationStarted(MultitouchEventArgs e)
        {
            Raise(MultitouchManipulationStarted, e);
        }

        /// <summary>
        /// 触发 MultitouchManipulationDelta 事件，多点信息变化。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void RaiseMultitouchManipulationDelta(MultitouchEventArgs e)
        {
            Raise(MultitouchManipulationDelta, e);
        }

        /// <summary>
        /// 触发 MultitouchManipulationFinished 事件，多点信息结束。
        /// </summary>
        /// <param name="e">事件参数。</param>
        private void RaiseMultitouchManipulationFinished(MultitouchEventArgs e)
        {
            Raise(MultitouchManipulationFinished, e);
        }

        /// <summary>
        /// 获取 TouchDeviceEventArgs。
        /// </summary>
        /// <param name="e">获取事件参数的来源 (TouchEventArgs)。</param>
        /// <returns></returns>
        private DeviceEventArgs GetTouchDeviceEventArgs(TouchEventArgs e)
        {
            // The position is relative to the listened element, and TouchDevice.Id becomes the key
            // for _devices.
            return new TouchDeviceEventArgs((SlidePoint)e.GetTouchPoint(_innerEventSource).Position,
                e, e.TouchDevice.Id);
        }

        /// <summary>
        /// 获取指定目标的 MultitouchEventArgs。
        /// </summary>
        /// <returns>指定的 MultitouchEventArgs 实例。</returns>
        private MultitouchEventArgs GetMultitouchEventArgs(IList<DeviceEventArgs> argsList,
            Vector translation = default(Vector), double scale = 1.0, double rotation = 0.0)
        {
            // The defaults describe no change (zero translation, scale 1, rotation 0), as used for
            // Started and Finished.
            return new MultitouchEventArgs(argsList, translation, scale, rotation);
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <typeparam name="T">事件参数的类型。</typeparam>
        /// <param name="eventDelegate"></param>
        /// <param name="e"></param>
        private void Raise<T>(EventHandler<T> eventDelegate, T e) where T : EventArgs
        {
            // Copying the delegate before the null check means a handler removed between the check
            // and the call cannot lead to invoking null.
            var handler = eventDelegate;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region 构造函数

        public MultitouchEventSource(UIElement inputElement)
        {
            // Going through the property subscribes to the element's touch events immediately.
            InnerEventSource = inputElement;
        }

        /// <summary>
        /// The setter is private, so an instance built this way listens to no element.
        /// </summary>
        public MultitouchEventSource()
        {
        }

        #endregion
    }
}
