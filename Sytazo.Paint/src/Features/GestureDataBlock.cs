/*
 * Holds the state of one touch manipulation on a board: timing, traced points, total translation,
 * recent scale factors, the target element and the board's mode, scale and offset from before the
 * gesture. RestoreTask carries the end-of-gesture logic. It restores the previous mode, then
 * either records the board's scale and offset change for undo, or snaps and ends the operation on
 * the manipulated element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 储存手势数据
    /// </summary>
    internal class GestureDataBlock
    {
        public GestureDataBlock(Board board)
        {
            this.board = board;
            // Holds at most 5 recent scale factors, which IsScaleSmoothly reads.
            this.RecentScaleValue = new FixedQueue<double>(5);
            this.RestoreTask = new DispatcherTask(100, () =>
            {
                // The previous mode is restored first, whatever the gesture acted on.
                this.board.Mode = this.PreviousMode;
                // With no element, the gesture moved or scaled the board's content. An undo
                // operation is recorded from the old scale and offset to the current ones.
                if (this.Element == null)
                {
                    ManipulationGestureOperation operation =
                        new ManipulationGestureOperation(this.board, this.OldScale, this.OldOffset,
                            this.board.ContentScale, this.board.ContentOffset);
                    this.board.UndoRedoProvider.Insert(operation);
                }
                else
                {
                    if (this.CanRotate)
                    {
                        var result = SelectionRotateTransformer.FindNearestMinAngle(this.Element.Rotation);
                        // Snaps the rotation when it lies within 7 of the nearest angle found.
                        // Example: if the rotation is 93 and the nearest angle is 90, the offset
                        // is 3, so the rotation becomes 90.
                        if (result.minOffset < 7)
                        {
                            this.Element.Rotation = result.nearestAngle;
                        }
                    }
                    // Called after any snap, so the final rotation is part of the ended operation.
                    this.Element.EndOperation();
                }
            });
        }

        /// <summary>
        /// 触摸点数量
        /// </summary>
        public int ManipulationCount { get; set; }

        /// <summary>
        /// 起始点
        /// </summary>
        public Point OriginalPoint { get; set; }

        /// <summary>
        /// 记录整个手势过程的平移总和
        /// </summary>
        public Vector TotalTranslation { get; set; }

        /// <summary>
        /// TouchManipulation之前所处的模式
        /// </summary>
        public Mode PreviousMode { get; set; }

        /// <summary>
        /// 是否正在进行手势缩放
        /// </summary>
        public bool IsScaling { get; set; }

        /// <summary>
        /// 可能是一个手势的开始时间
        /// </summary>
        public DateTime? TouchStartedTime { get; set; }

        /// <summary>
        /// 确定可以进行手势的时间
        /// </summary>
        public DateTime? ManipulationStartedTime { get; set; }

        /// <summary>
        /// 轨迹点集合
        /// </summary>
        public Dictionary<Int32, List<TouchPoint>> TracePoints { get; set; }

        /// <summary>
        /// TracePoints is not created in the constructor, so it must be set before this is called.
        /// Points are grouped by manipulator Id. Each one records the current time and the position
        /// relative to the board, and a new list is added the first time an Id is seen.
        /// </summary>
        public void RecordPoints(IEnumerable<IManipulator> manipulators)
        {
            foreach (var item in manipulators)
            {
                if (!this.TracePoints.ContainsKey(item.Id))
                    this.TracePoints.Add(item.Id, new List<TouchPoint>());
                this.TracePoints[item.Id].Add(new TouchPoint(DateTime.Now, item.GetPosition(this.board)));
            }
        }

        /// <summary>
        /// 用于恢复手势的任务
        /// </summary>
        public DispatcherTask RestoreTask { get; private set; }

        public FixedQueue<double> RecentScaleValue { get; private set; }

        public bool IsScaleSmoothly
        {
            get
            {
                // With fewer than 5 samples, the scaling counts as smooth.
                if (this.RecentScaleValue.Count < this.RecentScaleValue.MaxCount)
                    return true;

                // Smooth means every recent factor is at least 1 or every one is at most 1.
                // Example: [1.02, 1.01, 0.99, 1.0, 1.03] mixes growth and shrinking, so it gives
                // false.
                return this.RecentScaleValue.All(x => x >= 1) || this.RecentScaleValue.All(x => x <= 1);
            }
        }

        public double OldScale { get; set; }

        public Vector OldOffset { get; set; }

        public Element Element { get; set; }

        public PermittedTransforms PermittedTransforms { get; set; }

        public bool CanRotate { get; set; }

        public double OldRotation { get; set; }

        private readonly Board board;
    }
}
