/*
 * Turns a stylus point collection into StrokeNode values. The shape operations are built once from
 * DrawingAttributes. The indexer then pairs each point with its predecessor, scaling each point by
 * its normalized pressure unless IgnorePressure is set. An iterator with no points has Count 0, so
 * nothing is rendered.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 按绘制属性把一组点逐个转为 <see cref="StrokeNode"/>
    /// </summary>
    internal class StrokeNodeIterator
    {
        private readonly StylusPointCollection _stylusPoints;
        private readonly StrokeNodeOperations _operations;
        private readonly bool _usePressure;

        /// <summary>
        /// 只带笔尖形状、没有点的迭代器
        /// </summary>
        public StrokeNodeIterator(DrawingAttributes drawingAttributes)
            : this(null, CreateOperations(drawingAttributes), !drawingAttributes.IgnorePressure)
        {
        }

        private StrokeNodeIterator(StylusPointCollection stylusPoints, StrokeNodeOperations operations, bool usePressure)
        {
            _stylusPoints = stylusPoints;
            _operations = operations;
            _usePressure = usePressure;
        }

        public static StrokeNodeIterator GetIterator(Stroke stroke, DrawingAttributes drawingAttributes)
        {
            // A null stroke passes null points through, which gives an iterator with Count 0
            // instead of throwing.
            return GetIterator(stroke?.StylusPoints, drawingAttributes);
        }

        public static StrokeNodeIterator GetIterator(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes)
        {
            return new StrokeNodeIterator(stylusPoints, CreateOperations(drawingAttributes), !drawingAttributes.IgnorePressure);
        }

        /// <summary>
        /// 把点的压感（0 到 1，默认 0.5）转为笔尖的缩放：0.5 为原大小，0 为四分之一，1 为 1.75 倍
        /// </summary>
        public static float GetNormalizedPressureFactor(float stylusPointPressureFactor)
        {
            // Out-of-range input is clamped first. For example, 0.8 gives 0.25 + 1.2 = 1.45, and
            // -0.3 clamps to 0 and gives 0.25.
            float pressure = Math.Max(0f, Math.Min(1f, stylusPointPressureFactor));
            return 0.25f + 1.5f * pressure;
        }

        public int Count => _stylusPoints?.Count ?? 0;

        /// <summary>
        /// 第 index 个节点，连同它与前一个点之间的连接
        /// </summary>
        public StrokeNode this[int index]
        {
            get
            {
                // With no points Count is 0, so every index throws.
                if (index < 0 || index >= Count)
                {
                    throw new IndexOutOfRangeException();
                }

                // Index 0 gets the Empty predecessor and draws just a tip. Every later index
                // recomputes its predecessor's data from the previous point.
                return new StrokeNode(_operations, index,
                    GetNodeData(index),
                    index == 0 ? StrokeNodeData.Empty : GetNodeData(index - 1),
                    index == Count - 1);
            }
        }

        private StrokeNodeData GetNodeData(int index)
        {
            StylusPoint stylusPoint = _stylusPoints[index];
            // When pressure is ignored the factor is 1, which draws the node at exactly the tip's
            // width and height.
            float pressure = _usePressure ? GetNormalizedPressureFactor(stylusPoint.PressureFactor) : 1f;
            return new StrokeNodeData(new Point(stylusPoint.X, stylusPoint.Y), pressure);
        }

        private static StrokeNodeOperations CreateOperations(DrawingAttributes drawingAttributes)
        {
            // Any tip other than Rectangle is treated as an ellipse.
            StylusShape stylusShape = drawingAttributes.StylusTip == StylusTip.Rectangle
                ? new RectangleStylusShape(drawingAttributes.Width, drawingAttributes.Height)
                : new EllipseStylusShape(drawingAttributes.Width, drawingAttributes.Height);
            // This must be set before CreateInstance, because the operations read
            // GetUnitShapeMatrix in their constructor and keep the matrix.
            stylusShape.Transform = drawingAttributes.StylusTipTransform;
            return StrokeNodeOperations.CreateInstance(stylusShape);
        }
    }
}
