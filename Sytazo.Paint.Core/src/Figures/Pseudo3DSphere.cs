/*
 * Outlines a pseudo-3D sphere with the same derived points and radii as the hemisphere figure. Two
 * arcs of radius RadiusY2 form the outer outline. A flat ellipse of radius RadiusY1 through
 * LeftPoint and RightPoint marks the middle, with one half solid and the other half dashed.
 */
namespace Sytazo.Paint.Figures
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System;

    /// <summary>
    /// 拟3D图形：圆球
    /// </summary>
    public class Pseudo3DSphere : Pseudo3DFigureBase
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Pseudo3DSphere()
        {
            // These defaults give LeftPoint (0, 1), RightPoint (1, 1), RadiusX 0.5, RadiusY2 1 and
            // RadiusY1 0.3, so the outline is 1 wide and 2 tall.
            V[1] = new Vector(0.5, 0);
            V[2] = new Vector(0.5, -0.7);
            V[3] = new Vector(0.5, -1);
        }
                
        #region 派生出来的属性
        private Point LeftPoint
        {
            get { return new Point(0, -V[3].Y); }
        }

        private Point RightPoint
        {
            get { return new Point(V[1].X * 2, -V[3].Y); }
        }

        private double RadiusX
        {
            get { return Math.Abs(V[1].X); }
        }

        private double RadiusY1
        {
            get { return Math.Abs(V[3].Y - V[2].Y); }
        }

        private double RadiusY2 
        {
            get { return Math.Abs(V[3].Y); }
        }
        #endregion

        /// <summary>
        /// 绘制实线路径
        /// </summary>
        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // 顶部椭圆
            context.From(LeftPoint)
                .Arc(RightPoint, new Size(RadiusX, RadiusY2), SweepDirection.Clockwise)
                .Arc(LeftPoint, new Size(RadiusX, RadiusY1), SweepDirection.Clockwise);
            // 底部椭圆
            context.From(RightPoint)
                .Arc(LeftPoint, new Size(RadiusX, RadiusY2), SweepDirection.Clockwise);
        }

        /// <summary>
        /// 绘制虚线路径
        /// </summary>
        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // This arc runs clockwise from left to right like the first solid arc but uses
            // RadiusY1, so it traces the half of the flat ellipse that the solid path leaves out.
            context.From(LeftPoint)
                .Arc(RightPoint, new Size(RadiusX, RadiusY1), SweepDirection.Clockwise);
        }
    }
}
