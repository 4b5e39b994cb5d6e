/*
 * Holds the state of one touch gesture on a Board: start times, the first point, accumulated
 * translation, per-manipulator traces, recent scale factors, and either the board's scale and
 * offset before the gesture or the element being transformed. RestoreTask, created with 100 and a
 * callback, puts back PreviousMode and finishes the gesture, recording an undo step for a board
 * manipulation or snapping and ending an element operation. TracePoints is not created here and
 * must be assigned before RecordPoints is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Operations;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    /// <summary>
    ///     提供对手势数据的维护能力。
    /// </summary>
    internal class GestureDataBlock
    {
        /// <summary>
        ///     从属于的 <code>Board</code>。
        /// </summary>
        private readonly Board _board;

        public GestureDataBlock(Board board)
        {
            _board = board;
            RecentScaleValue = new FixedQueue<double>(5);
            RestoreTask = new DispatcherTask(100, () =>
            {
                _board.Mode = PreviousMode;
                //如果当前是变换画布内容的操作
                if (Element == null)
                {
                    var operation = new ManipulationGestureOperation(_board, OldScale, OldOffset, _board.ContentScale,
                        _board.ContentOffset);
                    _board.UndoRedoProvider.Insert(operation);
                }
                else
                {
                    if (CanRotate)
                    {
                        //如果当前是旋转元素的操作
                        var rotation = SelectionRotateTransformer.FindNearestAngle(Element.Rotation, null);
                        // The rotation is snapped to the angle in Item1 only when Item2 is below
                        // 7; EndOperation runs in either case.
                        if (rotation.Item2 < 7)
                        {
                            Element.Rotation = rotation.Item1;
                        }
                    }
                    Element.EndOperation();
                }
            });
        }

        /// <summary>
        ///     <code>Board</code> 开始接收 <code>Manipulation</code> 事件后，产生了多少个事件。
        /// </summary>
        public int ManipulationCount { get; set; }

        /// <summary>
        ///     接收到的首个事件在 <code>Board</code> 坐标系内的位置，绕过了矩阵变换。
        /// </summary>
        public Point OriginalPoint { get; set; }

        /// <summary>
        ///     所有 <code>Manipulation</code> 事件累积的平移量。
        /// </summary>
        public Vector TotalTranslation { get; set; }

        /// <summary>
        ///     手势开始之后，检测到可以开始处理手势之前的状态。如果手势经过确定后不被维持原样，则可以尝试回退。
        /// </summary>
        public Mode PreviousMode { get; set; }

        /// <summary>
        ///     确定最近的内容是否有放大操作。
        /// </summary>
        public bool IsScaling { get; set; }

        /// <summary>
        ///     当触点按下时的时间。
        /// </summary>
        public DateTime? TouchStartedTime { get; set; }

        /// <summary>
        ///     触发操纵手势的 <code>ManipulationStartedEvent</code> 时的时间。
        /// </summary>
        public DateTime? ManipulationStartedTime { get; set; }

        /// <summary>
        ///     记录从触控开始后的所有轨迹点。
        /// </summary>
        public Dictionary<int, List<TouchPoint>> TracePoints { get; set; }

        /// <summary>
        ///     记录指定触点的轨迹。
        /// </summary>
        public void RecordPoints(IEnumerable<IManipulator> manipulators)
        {
            foreach (IManipulator manipulator in manipulators)
            {
                // Each manipulator id gets its own list on first sight, so traces of several
                // fingers stay apart.
                if (!TracePoints.ContainsKey(manipulator.Id))
                {
                    TracePoints.Add(manipulator.Id, new List<TouchPoint>());
                }
                // Positions are stored in board coordinates with the local time of recording.
                TracePoints[manipulator.Id].Add(new TouchPoint(DateTime.Now, manipulator.GetPosition(_board)));
            }
        }

        /// <summary>
        ///     一段时间后恢复到先前的模式，避免因连续缩放造成无法恢复的偏移问题。
        /// </summary>
        public DispatcherTask RestoreTask { get; private set; }

        /// <summary>
        ///     最近的 <code>Scale</code> 值列表，用于根据变化情况判定缩放的状态。
        /// </summary>
        public FixedQueue<double> RecentScaleValue { get; private set; }

        /// <summary>
        ///     确定最近的渐变是否平滑 (持续放大或持续缩小)。
        /// </summary>
        public bool IsScaleSmoothly
        {
            get
            {
                // Until the queue, created with 5, holds MaxCount values, the gesture counts as
                // smooth; afterwards every value must be at least 1 or every value at most 1, so
                // 1.02, 1.01, 1.0, 1.03, 1.05 is smooth while 1.02, 0.98, 1.01, 1.0, 1.0 is not.
                if (RecentScaleValue.Count >= RecentScaleValue.MaxCount)
                {
                    return RecentScaleValue.All(x => x >= 1) || RecentScaleValue.All(x => x <= 1);
                }
                return true;
            }
        }

        /// <summary>
        ///     创建 ManipulationGesture 状态时 Board.Scale 的值。
        /// </summary>
        public double OldScale { get; set; }

        /// <summary>
        ///     创建 ManipulationGesture 状态时 Board.Offset 的值。
        /// </summary>
        public Vector OldOffset { get; set; }

        /// <summary>
        ///     正在进行变换的元素。
        /// </summary>
        public Element Element { get; set; }

        public PermittedTransforms PermittedTransforms { get; set; }

        public bool CanRotate { get; set; }

        public double OldRotation { get; set; }

    }
}
