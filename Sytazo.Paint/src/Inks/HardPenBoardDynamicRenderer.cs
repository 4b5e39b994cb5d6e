/*
 * Rewrites each stylus point in place before the base DynamicRenderer draws it. OnDown, OnMove and
 * OnUp all route their points through CollectPoints, which maps them with TransformFromBoard and
 * then with that matrix's inverse. When InkBoardSettings.IgnorePressure is set, it also forces
 * pressure to a fixed value. TransformFromBoard is read on every input event, so a new value
 * applies to later points.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 动态渲染器，专为硬笔设计的渲染器
    /// </summary>
    public class HardPenBoardDynamicRenderer : DynamicRenderer
    {
        /// <summary>
        /// Matrix is a WPF struct whose default is the identity, so until this is set both passes
        /// leave coordinates unchanged.
        /// </summary>
        private Matrix _transformFromBoard;

        public HardPenBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        public Matrix TransformFromBoard
        {
            get => _transformFromBoard;
            set => _transformFromBoard = value;
        }

        protected override void OnDown(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Points are rewritten before calling base so the base renderer draws the adjusted
            // values.
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnDown(stylusPointCollectionInfo);
        }

        protected override void OnMove(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnMove(stylusPointCollectionInfo);
        }

        protected override void OnUp(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnUp(stylusPointCollectionInfo);
        }

        /// <summary>
        /// 采集点
        /// </summary>
        /// <remarks>
        /// 特指从手写笔设备读取到的输入数据(伪数据)。所谓伪数据：指探测到的硬笔点默认生成安卓画板坐标下的点，但是期望的结果是电子白板的生成世界坐标下的点，这里必须把坐标还原
        /// </remarks>
        /// <param name="stylusPlugInCollection"></param>
        private void CollectPoints(StylusPointCollection stylusPlugInCollection)
        {
            TransformPoints(stylusPlugInCollection, TransformFromBoard);
            // Matrix is a struct, so Invert changes only this local copy and TransformFromBoard
            // keeps its value; a non-invertible matrix makes Invert throw.
            Matrix inverse = TransformFromBoard;
            inverse.Invert();
            TransformPoints(stylusPlugInCollection, inverse);
        }

        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            for (var i = 0; i < points.Count; i++)
            {
                StylusPoint point = points[i];
                var connectedPoint = point.ToPoint();
                connectedPoint = matrix.Transform(connectedPoint);
                point.X = connectedPoint.X;
                point.Y = connectedPoint.Y;
                if (InkBoardSettings.IgnorePressure)
                {
                    point.PressureFactor = 0.5f;
                }

                // StylusPoint is a struct, so the modified copy must be stored back or the
                // collection keeps the old point.
                points[i] = point;
            }
        }
    }
}
