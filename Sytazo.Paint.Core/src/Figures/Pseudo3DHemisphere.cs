/*
 * Outlines a pseudo-3D hemisphere from the shape vectors V[1] to V[3]. V[1].X sets the horizontal
 * radius, and -V[3].Y sets both the height of the rim line and the tall radius. V[3].Y - V[2].Y is
 * the flat radius of the rim ellipse.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class Pseudo3DHemisphere : Pseudo3DFigureBase
    {
        /// <summary>
        /// 默认构造函数，所有点的数值相对于正交坐标系第一象限做了移动
        /// </summary>
        public Pseudo3DHemisphere()
        {
            // These defaults give LeftPoint (0, 0.5), RightPoint (1, 0.5), RadiusX 0.5, RadiusY2
            // 0.5 and RadiusY1 0.15.
            V[1] = new Vector(0.5, 0);
            V[2] = new Vector(0.5, -0.35);
            V[3] = new Vector(0.5, -0.5);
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
        }

        /// <summary>
        /// 绘制虚线路径
        /// </summary>
        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // The solid path goes left to right on the tall arc and returns right to left on the
            // flat arc. This clockwise left-to-right flat arc is the other half of that flat
            // ellipse, drawn dashed.
            context.From(LeftPoint)
                .Arc(RightPoint, new Size(RadiusX, RadiusY1), SweepDirection.Clockwise);
        }
    }
}
