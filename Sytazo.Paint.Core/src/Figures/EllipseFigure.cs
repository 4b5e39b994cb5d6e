/*
 * Builds an ellipse from two opposite corner points and returns it as the figure's fillable
 * geometry. When both radii match within 0.001, it returns a stream geometry instead, which draws
 * the circle and, on request, a center mark and a radius segment. Setting either visibility flag
 * rebuilds the geometry at once, and serialization stores both flags beside the base data. The
 * circle test from the last rebuild also decides whether transforms keep the aspect ratio and
 * whether the bounds are widened by half the stroke.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Serialization;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    [SavableTypeExport("Ellipse", "EllipseFigure")]
    public class EllipseFigure : FillableGeometryBasedFigure, IPermittedTransform
    {
        private bool _isCenterVisible;

        private bool _isRadiusVisible;

        /// <summary>
        /// Setting this rebuilds the geometry from the current start and end points. The mark only
        /// appears when the figure is a circle, because the ellipse branch ignores both flags.
        /// </summary>
        public bool IsCenterVisible
        {
            get { return _isCenterVisible; }
            set
            {
                _isCenterVisible = value;
                UpdateInnerGeometry();
            }
        }

        public bool IsRadiusVisible
        {
            get { return _isRadiusVisible; }
            set
            {
                _isRadiusVisible = value;
                UpdateInnerGeometry();
            }
        }

        /// <summary>
        /// Set only by the geometry rebuild, so it reflects the most recent rebuild and stays false
        /// until the first one.
        /// </summary>
        public bool IsCircle
        {
            get;
            private set;
        }

        /// <summary>
        /// 从模型建立图形对象
        /// </summary>
        public EllipseFigure(SlidePoint center, SlideSize size)
            : base(
                center - new SlideVector(size.Width / 2, size.Height / 2),
                center + new SlideVector(size.Width / 2, size.Height / 2))
        {
        }

        /// <summary>
        /// 交互或反序列化时调用的构造函数
        /// </summary>
        public EllipseFigure()
        {
        }

        #region 获取更新自身几何体的相关方法

        /// <summary>
        /// 根据传入的起始点和终止点参数更新内置几何体
        /// </summary>
        /// <param name="innerGeometry">传入的几何体, 也是期望更新的几何体</param>
        protected override Geometry UpdateInnerGeometry(Geometry innerGeometry, SlidePoint startPoint, SlidePoint endPoint)
        {
            // Reuses the passed geometry only when it is an EllipseGeometry. For null, or for a
            // StreamGeometry left by an earlier circle, a new one is made.
            var geometry = innerGeometry as EllipseGeometry ?? new EllipseGeometry();
            // Half the corner-to-corner vector gives both the center offset and the radii.
            // Dragging from (10, 10) to (0, 4) gives (-5, -3), so the center is (5, 7) and the
            // radii are 5 and 3 after Abs.
            var vector = (endPoint - startPoint) / 2;
            geometry.Center = startPoint + vector;
            geometry.RadiusX = Math.Abs(vector.X);
            geometry.RadiusY = Math.Abs(vector.Y);

            // For example, corners (0, 0) and (10, 10.0005) give radii 5 and 5.00025. They differ
            // by 0.00025, so the shape counts as a circle.
            IsCircle = Math.Abs(geometry.RadiusX - geometry.RadiusY) < 0.001;
            if (IsCircle)
            {
                // An EllipseGeometry can only hold the ellipse itself, so circles are described in
                // a StreamGeometry that can also carry the extra marks. A StreamGeometry passed in
                // is refilled, while an EllipseGeometry passed in is not.
                var circleStreamGeometry = innerGeometry as StreamGeometry ?? new StreamGeometry();
                using (var context = circleStreamGeometry.Open())
                {
                    context.DrawCircle((SlidePoint)geometry.Center, geometry.RadiusX);
                    // 绘制圆心中心点
                    if (IsCenterVisible)
                    {
                        // The center mark is a zero-length segment begun as its own figure, so it
                        // is not joined to the circle's outline.
                        context.BeginFigure(new SlidePoint(geometry.Center.X, geometry.Center.Y), true, false);
                        context.LineTo(new SlidePoint(geometry.Center.X, geometry.Center.Y), true, true);
                    }
                    // 绘制半径线段
                    if (IsRadiusVisible)
                    {
                        // The radius runs from the center to the circle's rightmost point at
                        // (center.X + RadiusX, center.Y).
                        context.BeginFigure(geometry.Center, true, false);
                        context.LineTo(new Point(geometry.Center.X + geometry.RadiusX, geometry.Center.Y), true, true);
                    }
                }
                // In the circle case the EllipseGeometry above only supplied the center and radius
                // values.
                return circleStreamGeometry;
            }

            return geometry;
        }

        /// <summary>
        /// The flag setters call this to redraw from the current inner geometry and corner points.
        /// </summary>
        protected void UpdateInnerGeometry()
        {
            UpdateInnerGeometry(InnGeometry, (SlidePoint)StartPoint, (SlidePoint)EndPoint);
        }

        #endregion

        #region 序列化和反序列化

        /// <summary>
        /// 序列化椭圆图形, 椭圆图形额外包括圆心点画点和半径两个属性
        /// </summary>
        public override SaveInfo GetObjectData()
        {
            // SaveInfo 会序列化: 填色, 画笔, 以及坐标点数据
            var info = base.GetObjectData();
            // The keys must match the ones SetObjectData reads.
            info.SetBoolean("IsCenterVisible", IsCenterVisible);
            info.SetBoolean("IsRadiusVisible", IsRadiusVisible);
            return info;
        }

        /// <summary>
        /// 反序列化椭圆图形
        /// </summary>
        public override void SetObjectData(SaveInfo info)
        {
            // SaveInfo 用于还原: 填色, 画笔, 以及坐标点数据
            IsCenterVisible = info.GetBoolean("IsCenterVisible", false);
            // Both flags are assigned before base.SetObjectData, so each setter's rebuild uses the
            // points the figure holds before the base call. A missing key reads as false.
            IsRadiusVisible = info.GetBoolean("IsRadiusVisible", false);
            base.SetObjectData(info);
        }
        #endregion

        # region IPermittedTransform 成员
        public PermittedTransforms PermittedTransform
        {
            // Circles only allow scaling with a fixed ratio, so they stay round. Any other ellipse
            // may be stretched freely.
            get { return IsCircle ? PermittedTransforms.FixedRatioTransform : PermittedTransforms.FreeTransform; }
        }
        #endregion

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            var baseBounds = base.GetCustomizedBounds(relativeTo);
            // For an ellipse the bounds grow by half the Thickness on every side. With Thickness 4
            // that is 2 per side, so both width and height grow by 4.
            if (IsCircle)
                return baseBounds;

            // 若为椭圆, 会导致自动获取的边框太小，内部笔划超出边际，因此扩大
            var larger = Thickness / 2;
            return new SlideRect(new SlidePoint(baseBounds.Location.X - larger, baseBounds.Location.Y - larger),
                new SlidePoint(baseBounds.BottomRight.X + larger, baseBounds.BottomRight.Y + larger));
        }
    }
}
