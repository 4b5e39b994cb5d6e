/*
 * Keeps the touch points of the most recent touch frame in a static field, so callers can read
 * them, or their count, without handling touch events. The static constructor subscribes to
 * Touch.FrameReported, so frames are recorded only after the class is first used. Until a frame
 * arrives, the cached collection is empty and the count is 0.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    public static class TouchHelper
    {
        static TouchHelper()
        {
            // Removing the handler before adding it keeps a single subscription.
            Touch.FrameReported -= Touch_FrameReported;
            Touch.FrameReported += Touch_FrameReported;
            emptytouchPoints = new TouchPointCollection();
            lastUpdatePoints = emptytouchPoints;
        }

        private static readonly TouchPointCollection emptytouchPoints;
        
        private static TouchPointCollection lastUpdatePoints;

        private static void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            lastUpdatePoints=e.GetTouchPoints(null) ?? emptytouchPoints;
        }

        /// <summary>
        /// 获取触控点集合
        /// </summary>
        /// <remarks>
        /// 此方法不符合预期，获取点集的时机不正确
        /// </remarks>
        [Obsolete("请从你的控件事件获取触摸点集合，通过此方法获取的触摸点坐标预计不符合你预期")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static TouchPointCollection GetTouchPoints()
        {
            return lastUpdatePoints;
        }

        /// <summary>
        /// 获取触控点数量
        /// </summary>
        /// <returns>触控点数量</returns>
        public static int GetTouchPointsCount()
        {
            return lastUpdatePoints.Count;
        }
    }
}
