/*
 * Turns mouse and stylus input into one down/move/up event contract whose arguments carry a
 * position, a device id and the original WPF arguments. DeviceEventArgs keeps two traces: Trace
 * holds the first point and the latest point, and TraceForCurrentPoints holds a sliding window of
 * at most 100 recent points used for distance thresholds. A caller creates the arguments at device
 * down, feeds later positions through the two Record methods, and then queries the distance or the
 * slide vector. ClearRecordTrack empties both lists. The mouse and touch subclasses differ only in
 * IsTouch, and the mouse constructor without an id uses int.MaxValue as the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// Implementations attach their handlers to one IInputElement through RegisterEvents and detach
    /// them through UnregisterEvents, so the two calls must be kept in pairs.
    /// </summary>
    public interface IDeviceEventSource
    {
        /// <summary>
        /// 获取内部发生输入事件的输入元素
        /// </summary>
        IInputElement InnerEventSource { get; }

        /// <summary>
        /// 绑定输入元素的输入事件
        /// </summary>
        void RegisterEvents(IInputElement inputElement);

        /// <summary>
        /// 解除输入元素的输入事件绑定
        /// </summary>
        void UnregisterEvents();

        /// <summary>
        /// 设备按下时发生
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceDown;

        /// <summary>
        /// 设备移动时发生
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceMove;

        /// <summary>
        /// 设备弹起时发生
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceUp;
    }

    public abstract class DeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Upper bound on the length of TraceForCurrentPoints: adding a 101st point drops the
        /// oldest one.
        /// </summary>
        private const int TraceForCurrentPointsCount = 100;
        protected DeviceEventArgs(Point position, InputEventArgs args, int deviceId)
        {
            Position = position;
            DeviceId = deviceId;
            OrignalArgs = args;
            // Both lists start with the start position twice, so before any move the distance is 0
            // and the slide vector is zero.
            Trace = new List<Point>() { position, position };
            TraceForCurrentPoints = new List<Point>() { position, position };
        }

        /// <summary>
        /// 记录轨迹点（默认保存最后一个点和第一个点）
        /// </summary>
        public void RecordTrackPoint(Point position)
        {
            Position = position;
            // Index 0 stays the origin and index 1 is replaced by each new point: [A, A] plus B
            // gives [A, B], then C gives [A, C]. After ClearRecordTrack the first new point
            // becomes the origin.
            if (Trace.Count >= 2)
            {
                Trace.RemoveAt(1);
            }
            Trace.Add(position);
        }

        /// <summary>
        /// 记录轨迹点（线程保存前一个点和当前点的大概方位）
        /// </summary>
        public void RecordTrackPointForPreAndCur(Point position)
        {
            Position = position;
            // The window grows by one point per call and is trimmed from the front, so the first
            // item is the oldest point still kept.
            TraceForCurrentPoints.Add(position);
            if (TraceForCurrentPoints.Count > TraceForCurrentPointsCount)
                TraceForCurrentPoints.RemoveAt(0);
        }

        /// <summary>
        /// 清空轨迹点
        /// </summary>
        public void ClearRecordTrack()
        {
            Trace.Clear();
            TraceForCurrentPoints.Clear();
        }

        /// <summary>
        /// Straight-line distance from the origin to the latest point. On an empty Trace both ends
        /// default to (0,0), so the result is 0.
        /// </summary>
        public double GetTracePointsDistance()
        {
            return (Trace.LastOrDefault() - Trace.FirstOrDefault()).Length;
        }

        /// <summary>
        /// 判断当前的向量是否大于设定的值
        /// </summary>
        /// <param name="distance">设置的距离判定值</param>
        /// <param name="removeTrace">是否删除之前的向量信息</param>
        /// <returns></returns>
        public bool IsTraceForCurrentPointsDistance(double distance, bool removeTrace)
        {
            var isDistance = false;
            // Measures the span across the window. For example, with [(0,0),(3,4)] and distance 4,
            // the length is 5, so the result is true. With removeTrace set, only (3,4) is kept,
            // and the next check starts from the current point.
            if ((TraceForCurrentPoints.LastOrDefault() - TraceForCurrentPoints.FirstOrDefault()).Length > distance)
            {
                isDistance = true;
                if (removeTrace)
                    TraceForCurrentPoints.RemoveRange(0, TraceForCurrentPoints.Count - 1);
            }
            return isDistance;
        }

        /// <summary>
        /// Same span as GetTracePointsDistance, returned as a vector from the origin to the latest
        /// point.
        /// </summary>
        public Vector GetTraceSlideVector()
        {
            return Trace.LastOrDefault() - Trace.FirstOrDefault();
        }

        /// <summary>
        /// 获取原始的触发输入参数
        /// </summary>
        public InputEventArgs OrignalArgs { get; private set; }

        /// <summary>
        /// 事件在指定设备依赖对象上的坐标
        /// </summary>
        /// <remarks>
        /// 此值可用于确定鼠标光标位置
        /// 请注意，此值即时较准确，但不一定是光标实际位置
        /// 例如，当激活鼠标捕获是，位置会临时保持锁定
        /// </remarks>
        public Point Position { get; internal set; }

        /// <summary>
        /// 返回一个值，该值指示区域输入设备是否处于激活状态（按下状态）
        /// </summary>
        /// <remarks>
        /// 触摸输入始终视为按下状态；对于鼠标来说，当鼠标左键按下时为 `true`
        /// </remarks>
        public bool IsPressing
        {
            get
            {
                // Reads the global mouse button state at the moment it is queried, not at the time
                // of the event.
                return IsTouch || Mouse.LeftButton == MouseButtonState.Pressed;
            }
        }

        /// <summary>
        /// 获取一个值，该值指示此设备参数是否是由触摸产生的
        /// </summary>
        public abstract bool IsTouch { get; }

        /// <summary>
        /// 获取事件发生时的设备输入的唯一 ID
        /// </summary>
        public int DeviceId { get; private set; }

        /// <summary>
        /// 设备移动踪迹（默认保存最后一个点和第一个点）
        /// </summary>
        public List<Point> Trace { get; private set; }

        /// <summary>
        /// 线程移动踪迹 （保存前一个移动点和当前点位置）
        /// </summary>
        public List<Point> TraceForCurrentPoints { get; private set; }
    }

    /// <summary>
    /// 表示鼠标设备事件和数据的类
    /// </summary>
    public class MouseDeviceEventArgs : DeviceEventArgs
    {
        /// <summary>
        /// Mouse input without an explicit id gets int.MaxValue as its device id.
        /// </summary>
        public MouseDeviceEventArgs(Point position, InputEventArgs args) : base(position, args, int.MaxValue) { }

        public MouseDeviceEventArgs(Point position, InputEventArgs args, int deviceId) : base(position, args, deviceId) { }

        public override bool IsTouch
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 表示触摸设备事件和数据的类
    /// </summary>
    public class TouchDeviceEventArgs : DeviceEventArgs
    {
        public TouchDeviceEventArgs(Point position, InputEventArgs args, int deviceId) : base(position, args, deviceId) { }

        public override bool IsTouch
        {
            get
            {
                return true;
            }
        }
    }
}
