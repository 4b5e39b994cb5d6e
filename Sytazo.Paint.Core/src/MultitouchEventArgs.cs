/*
 * Gesture data for several contacts at once: the device events, plus a translation, scale and
 * rotation supplied by the caller. It also offers queries that test each contact's trace for
 * distance travelled or direction. Each query is true only if all contacts pass, which LINQ's All
 * also reports for an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint
{
    public class MultitouchEventArgs : EventArgs
    {
        private const double MinMoveDistance = 10d;
        private const double DefaultDeviationAngle = 45d;

        public IList<DeviceEventArgs> DeviceEventArgCollection { get; private set; }

        public Vector Translation { get; private set; }

        public Double Rotation { get; private set; }

        public Double Scale { get; private set; }

        public SlidePoint Center
        {
            get
            {
                // Gives the middle of the contacts' bounding box, not their average. For example,
                // (0, 0), (10, 0) and (4, 8) give (5, 4). With no contacts, building the bound
                // throws.
                return DeviceEventArgCollection.Select(device => device.Position).GetCenter();
            }
        }

        public MultitouchEventArgs(IList<DeviceEventArgs> deviceEventArgsList, Vector translation, double scale, double rotation)
        {
            DeviceEventArgCollection = deviceEventArgsList;
            Translation = translation;
            Scale = scale;
            Rotation = rotation;
        }

        /// <summary>
        /// Reflects the current list size. The private setter ignores any value.
        /// </summary>
        public int MultiTouchCount
        {
            get
            {
                return DeviceEventArgCollection.Count;
            }
            private set { }
        }

        /// <summary>
        /// 如果多个Device都以第一个点为开始进行滑动且滑动距离大于minMoveDistance（默认10）,那么此方法返回true
        /// 否则返回false  
        /// </summary>
        public bool IsMoveDistanceFromFirstPoint(double minMoveDistance = MinMoveDistance)
        {
            return
                DeviceEventArgCollection.All(
                    device => device.GetTracePointsDistance() > minMoveDistance);
        }

        /// <summary>
        /// 如果多个Device的滑动的轨迹中所有点都至少离自己的前一个点大于minMoveDistance,那么此方法返回true
        /// 否则返回false
        /// </summary>
        public bool IsMoveDistanceFromPrePoint(double minMoveDistance, bool removeTrace)
        {
            return DeviceEventArgCollection.All(
                device => device.IsTraceForCurrentPointsDistance(minMoveDistance, removeTrace));
        }

        /// <summary>
        /// 根据最终相对于第一point的滑动向量来判断dir,只要有一个device不朝左边滑动,那么就视为不向左滑动   
        /// </summary>
        public bool IsTowardLeft(double deviationAngle = DefaultDeviationAngle)
        {
            // Each contact's trace vector is cast to Vector and tested with deviationAngle. A
            // single failing contact makes the result false.
            return DeviceEventArgCollection.All(
                device =>
                ((Vector)device.GetTraceSlideVector()).IsTowardLeft(deviationAngle));
        }

        public bool IsTowardRight(double deviationAngle = DefaultDeviationAngle)
        {
            return DeviceEventArgCollection.All(
                   device =>
                   ((Vector)device.GetTraceSlideVector()).IsTowardRight(deviationAngle));
        }

        /// <summary>
        /// Uses a literal 45 as its default, the same value as DefaultDeviationAngle.
        /// </summary>
        public bool IsTowardUp(double deviationAngle = 45d)
        {
            return DeviceEventArgCollection.All(
                   device =>
                   ((Vector)device.GetTraceSlideVector()).IsTowardUp(deviationAngle));
        }

        public bool IsTowardDown(double deviationAngle = 45d)
        {
            return DeviceEventArgCollection.All(
                   device =>
                   ((Vector)device.GetTraceSlideVector()).IsTowardDown(deviationAngle));
        }
    }
}
