/*
 * One node of a stroke. It pairs this point's data with the previous point's data and the shape
 * operations, so AddToGeometry can emit the tip and the joining piece in a single call. Instances
 * come from the StrokeNodeIterator indexer.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 笔迹的一个节点：当前点的笔尖，以及它与前一个点之间连接的部分
    /// </summary>
    internal readonly struct StrokeNode
    {
        private readonly StrokeNodeOperations _operations;
        private readonly StrokeNodeData _thisNode;
        /// <summary>
        /// For the first node this is StrokeNodeData.Empty, which makes the operations draw only a
        /// tip and no connection.
        /// </summary>
        private readonly StrokeNodeData _lastNode;

        public StrokeNode(StrokeNodeOperations operations, int index, StrokeNodeData nodeData,
            StrokeNodeData lastNodeData, bool isLastNode)
        {
            _operations = operations;
            Index = index;
            _thisNode = nodeData;
            _lastNode = lastNodeData;
            IsLastNode = isLastNode;
        }

        /// <summary>
        /// 当前节点覆盖的第一个点的序号，前一个节点之后的那个点
        /// </summary>
        public int Index { get; }

        public bool IsLastNode { get; }

        public Point Position => _thisNode.Position;

        public float PressureFactor => _thisNode.PressureFactor;

        /// <summary>
        /// 把当前节点的笔尖和它与前一个节点之间的连接加到几何里，各图形的绕向一致，按 Nonzero 填充即为并集
        /// </summary>
        public void AddToGeometry(StreamGeometryContext context)
        {
            // Nodes draw only their own part, so a whole stroke needs AddToGeometry called for
            // every index in order.
            _operations.AddNodeFigures(context, _thisNode, _lastNode);
        }
    }
}
