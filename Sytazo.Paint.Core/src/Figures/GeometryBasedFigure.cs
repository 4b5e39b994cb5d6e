/*
 * Base for figures whose shape is rebuilt from a drag's start and end points by the subclass's
 * UpdateInnerGeometry, with the result cached in InnGeometry. The lazy InnerGeometry property
 * builds the geometry on first use and feeds DefiningGeometry, so rendering, bounds and selection
 * all see it. Transforms are kept on the geometry rather than applied to the points. Saving stores
 * the points and the transform, so loading can rebuild the shape and then reapply the transform.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Core_.Extentsions_;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 基于矩形区域的图形的基类。
    /// </summary>
    public abstract class GeometryBasedFigure : FigureBase
    {
        /// <summary>
        /// 拖动区域的起点。
        /// </summary>
        protected Point StartPoint;

        /// <summary>
        /// 拖动区域的终点坐标。
        /// </summary>
        protected Point EndPoint;

        /// <summary>
        /// 内部变量。
        /// </summary>
        protected Geometry InnGeometry;

        /// <summary>
        /// 构造函数。欲使用此构造函数，子类必须实现 
        /// <see cref="UpdateInnerGeometry" /> 函数。
        /// </summary>
        /// <param name="startPoint">起点坐标</param>
        /// <param name="endPoint">终点坐标</param>
        protected GeometryBasedFigure(SlidePoint startPoint, SlidePoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        protected GeometryBasedFigure()
        {
        }

        #region 重写的方法

        /// <summary>
        /// 通过重写该方法提供了可绘制该图形的函数。
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected sealed override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            // The InnerGeometry getter runs first. When no geometry exists yet it builds one from
            // the new points, and UpdateInnerGeometry is then called again with that geometry.
            InnGeometry = UpdateInnerGeometry(InnerGeometry, startPoint, endPoint);
        }

        /// <summary>
        /// 获取用于定义图形对象形状的 Geometry。
        /// </summary>
        protected sealed override Geometry DefiningGeometry
        {
            // Sealed so that Shape always draws the lazily built geometry.
            get { return InnerGeometry; }
        }

        #endregion
        
        #region 变换

        /// <summary>
        /// 变换元素
        /// </summary>
        /// <param name="deltaMatrix">变换矩阵</param>
        public override void Transform(Matrix deltaMatrix)
        {
            // Append places the delta after the existing transform. For example, a stored
            // translate of (5,0) followed by a scale of 2 maps (1,0) to (6,0) and then to (12,0).
            // A new MatrixTransform replaces the old one instead of changing it.
            var tmpMatrix = InnerGeometry.Transform.Value;
            tmpMatrix.Append(deltaMatrix);
            InnerGeometry.Transform = new MatrixTransform(tmpMatrix);
        }

        #endregion
        
        #region 提供给子类的重写函数

        /// <summary>
        /// 更新图形对象。
        /// </summary>
        /// <param name="innerGeometry">内部用于定义对象形状的 <see cref="Geometry"/>。在第一次被调用时为null。</param>
        /// <param name="startPoint">起点</param>
        /// <param name="endPoint">终点</param>
        /// <returns>图形对象。</returns>
        protected abstract Geometry UpdateInnerGeometry([CanBeNull]Geometry innerGeometry, SlidePoint startPoint, SlidePoint endPoint);

        #endregion

        #region GetCustomizedHitTestPoints

        /// <summary>
        /// 获取自定义的用于查找被命中的对象的输入点。
        /// </summary>
        /// <param name="relativeTo">提供坐标基础的输入点。</param>
        /// <returns>提供给自定义对象查找被命中对象的输入点。</returns>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            // Reads the cached field directly rather than the lazy property, sampling the
            // flattened outline at the default spacing.
            return PointInterpolation.GetInterpolatedPoints(InnGeometry);
        }

        #endregion

        #region 矩形元素的属性

        /// <summary>
        /// 矩形元素的内部属性
        /// </summary>
        private Geometry InnerGeometry
        {
            get
            {
                // Because the result is assigned here, a subclass receives a null innerGeometry
                // only on this first build.
                if (InnGeometry == null)
                    InnGeometry = UpdateInnerGeometry(InnGeometry, StartPoint, EndPoint);

                return InnGeometry;
            }
        }

        #endregion

        #region 序列化相关

        /// <summary>
        /// 序列化相关。
        /// </summary>
        private const string StartPointKey = "StartPoint";

        /// <summary>
        /// 序列化相关。
        /// </summary>
        private const string EndPointKey = "EndPoint";

        /// <summary>
        /// 获取该对象的序列化信息。
        /// </summary>
        /// <returns>该对象的序列化信息。</returns>
        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            
            // The transform is saved separately because Transform never changes StartPoint or
            // EndPoint.
            info.SetMatrixTransform(InnerGeometry.Transform);

            info.SetPoint(StartPointKey, StartPoint);
            info.SetPoint(EndPointKey, EndPoint);

            return info;
        }

        /// <summary>
        /// 根据序列化信息设置对象。
        /// </summary>
        /// <param name="info">序列化信息。</param>
        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);

            // Point.Parse reads the text with the invariant culture and throws if it is not a
            // valid point.
            StartPoint = Point.Parse(info.GetItem(StartPointKey));
            EndPoint = Point.Parse(info.GetItem(EndPointKey));

            // The geometry has to be rebuilt before the transform is set, so the transform lands
            // on the geometry that will be drawn. A missing transform falls back to identity.
            OnDraggingDrawing(StartPoint, EndPoint);
            InnerGeometry.Transform = info.GetMatrixTransform(Matrix.Identity);
        }

        #endregion
    }
}
