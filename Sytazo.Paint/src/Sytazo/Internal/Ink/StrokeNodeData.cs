/*
 * Holds a node's position and the pressure factor used as its scale in unit space.
 */
using System.Windows;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 笔迹上一个节点的位置与归一化后的压感
    /// </summary>
    internal readonly struct StrokeNodeData
    {
        public StrokeNodeData(Point position, float pressureFactor)
        {
            Position = position;
            PressureFactor = pressureFactor;
            IsEmpty = false;
        }

        /// <summary>
        /// Used only to build Empty. It lets a missing predecessor be told apart from a real point
        /// at the origin with zero pressure.
        /// </summary>
        private StrokeNodeData(bool isEmpty)
        {
            Position = default;
            PressureFactor = 0;
            IsEmpty = isEmpty;
        }

        /// <summary>
        /// 没有节点，用作首个节点的前一个节点
        /// </summary>
        public static StrokeNodeData Empty { get; } = new StrokeNodeData(true);

        public Point Position { get; }

        public float PressureFactor { get; }

        /// <summary>
        /// Checked by AddNodeFigures to decide between drawing nothing, drawing only a tip, or
        /// drawing a tip plus a connection.
        /// </summary>
        public bool IsEmpty { get; }
    }
}
