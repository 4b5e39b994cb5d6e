/*
 * Carries the position, device id and original WPF input args of one mouse or stylus event, and
 * keeps two point trails for measuring movement. Trace holds only a start point and the latest
 * point, so its distance and vector give the net displacement since the start.
 * TraceForCurrentPoints keeps up to the newest hundred points and can be cut back once a distance
 * threshold is passed. Derived types decide IsTouch, and IsPressing also counts a pressed left
 * mouse button as pressing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示 Inking 中用到的设备相关的事件数据。
    /// </summary>
    public abstract class DeviceEventArgs : EventArgs
    {
        /// <summary>
        /// 目前只记录最近一百个轨迹点
        /// </summary>
        const int CurrentTraceMaxPointCount = 100;
        /// <summary>
        /// 初始化 <see cref="DeviceEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="position">当前设备的位置。</param>
        /// <param name="args">输入事件参数。</param>
        /// <param name="deviceId">设备的 ID。</param>
        protected DeviceEventArgs(Point position, InputEventArgs args, int deviceId)
        {
            Position = position;
            DeviceId = deviceId;
            OrignalArgs = args;
            // Both trails begin with the first position twice, so the first-to-last distance is
            // zero before any move, and Trace already has the two slots that RecordTrackPoint
            // replaces into.
            this.Trace = new List<Point> { position, position };
            this.TraceForCurrentPoints = new List<Point> { position, position };
        }

        /// <summary>
        /// 记录并轨迹点，供计算设备的轨迹长度
        /// </summary>
        /// <param name="position">要记录的坐标</param>
        public void RecordTrackPoint(Point position)
        {
            Position = position;

            if (Trace.Count >= 2)
            {
                // Index 0 keeps the start point and index 1 is replaced, so Trace stays at two
                // points: starting at (0,0), recording (3,4) and then (6,8) leaves [(0,0),(6,8)],
                // with a distance of 10.
                Trace.RemoveAt(1);
            }

            Trace.Add(position);
        }

        /// <summary>
        /// 记录并轨迹点，供计算设备的轨迹长度
        /// </summary>
        /// <param name="position">要记录的坐标</param>
        public void RecordTrackPointForPreAndCur(Point position)
        {
            Position = position;

            TraceForCurrentPoints.Add(position);

            if (TraceForCurrentPoints.Count > CurrentTraceMaxPointCount)
            {
                // Once the count passes 100, the oldest point is dropped, so the list holds at
                // most the newest hundred points.
                TraceForCurrentPoints.RemoveAt(0);
            }
        }

        /// <summary>
        /// 清空当前记录的轨迹点
        /// </summary>
        public void ClearRecordTrack()
        {
            Trace.Clear();
            TraceForCurrentPoints.Clear();
        }

        /// <summary>
        /// 返回当前轨迹的长度
        /// </summary>
        /// <returns>距离</returns>
        public double GetTracePointsDistance()
        {
            // After ClearRecordTrack the list is empty, so both ends are a default Point (0,0) and
            // the result is 0.
            return (Trace.LastOrDefault() - Trace.FirstOrDefault()).Length;
        }

        /// <summary>
        /// 获取上一个点，与当前点的距离信息
        /// </summary>
        /// <param name="distance">判断是否大于这个距离</param>
        /// <param name="removeTrace">是否移除之前的轨迹。</param>
        /// <returns>大于返回 true</returns>
        public bool IsTraceForCurrentPointsDistance(double distance, bool removeTrace)
        {
            bool bolResult = false;
            // The test is strictly greater than, so a move of exactly the given distance returns
            // false.
            if ((TraceForCurrentPoints.LastOrDefault() - TraceForCurrentPoints.FirstOrDefault()).Length > distance)
            {
                bolResult = true;
                if (removeTrace)
                {
                    // Only the newest point is kept, so the next check measures from the point
                    // where this threshold was crossed.
                    TraceForCurrentPoints.RemoveRange(0, TraceForCurrentPoints.Count - 1);
                }
            }
            return bolResult;
        }

        /// <summary>
        /// 返回当前轨迹首尾的向量
        /// </summary>
        /// <returns>向量</returns>
        public Vector GetTraceSlideVector()
        {
            return Trace.LastOrDefault() - Trace.FirstOrDefault();
        }

        /// <summary>
        /// 获取一个值，指示设备是否为触摸设备。
        /// </summary>
        public abstract bool IsTouch { get; }

        /// <summary>
        /// 获取输入事件参数。
        /// </summary>
        public InputEventArgs OrignalArgs { get; private set; }
        /// <summary>
        /// 获取设备的位置。
        /// </summary>
        public Point Position { get; internal set; }
        /// <summary>
        /// 获取一个值，指示当前设备是否处于按下的功能。
        /// </summary>
        /// <remarks>
        /// 在此库中，鼠标左键按下时被认为处于触摸活动状态。
        /// </remarks>
        public bool IsPressing
        {
            // Mouse.LeftButton is read when the property is accessed, not stored with the event,
            // so for a mouse it reports the button state at read time.
            get { return IsTouch || Mouse.LeftButton == MouseButtonState.Pressed; }
        }

        /// <summary>
        /// 获取设备的 ID。
        /// </summary>
        public int DeviceId { get; private set; }

        /// <summary>
        /// 获取轨迹集合
        /// </summary>
        public List<Point> Trace { get; private set; }

        /// <summary>
        /// 获取当前最近轨迹集合
        /// </summary>
        public List<Point> TraceForCurrentPoints { get; private set; }
    }
}
