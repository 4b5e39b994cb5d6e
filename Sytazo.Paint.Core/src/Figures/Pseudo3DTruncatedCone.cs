/*
 * Outlines a pseudo-3D truncated cone from V[1] to V[5]. V[1] and V[2] size the bottom ellipse,
 * V[3] to V[5] size the top ellipse, and V[4] also offsets the top from the bottom. The solid path
 * crosses the top, runs down one side, along the bottom arc and back up, then draws the whole top
 * ellipse. The dashed path draws the other half of the bottom ellipse.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    /// <summary>
    /// 拟3D图形：圆台
    /// </summary>
    public class Pseudo3DTruncatedCone : Pseudo3DFigureBase
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Pseudo3DTruncatedCone()
        {
            // These defaults give BottomWidth 2, BottomHeight 0.2, TopWidth 1 and TopHeight 0.05.
            // temp1 is (0.5, 0.05), temp2 (1.5, 0.05) and temp3 (0, 1.05). Read as an offset from
            // the current point, the dashed bottom arc spans (0, 1.05) to (2, 1.05).
            V[1] = new Vector(1, 0);
            V[2] = new Vector(1, -0.2);
            V[3] = new Vector(1, -1);
            V[4] = new Vector(0.5, -1);
            V[5] = new Vector(1, -1.05);
        }

        #region 派生出来的属性
        private double BottomWidth
        {
            get { return Math.Abs(V[1].X) * 2; }
        }

        private double BottomHeight
        {
            get { return Math.Abs(V[2].Y); }
        }

        private double TopWidth
        {
            get { return Math.Abs((V[3] - V[4]).X) * 2; }
        }

        private double TopHeight
        {
            get { return Math.Abs((V[5] - V[3]).Y); }
        }
        #endregion

        /// <summary>
        /// 绘制实线路径
        /// </summary>
        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // 若圆台绕（0,0）点水平旋转V[5].X后，完全在第一象限，则起始点在X轴上的投影为（0,0）.图形没有移动，则起始点就是（0,0），反之，则起始点属于X轴负半轴
            var temp1 = new Point(0, -V[5].Y) + V[4];
            // 图形顶部圆弧的一端点
            var temp2 = temp1 + new Vector(TopWidth, 0);
            // 图形底部圆弧的一端点
            var temp3 = temp1 - V[4];
            // 路径
            context.From(temp1).Arc(temp2, new Size(TopWidth / 2, TopHeight), SweepDirection.Clockwise)
                .Line(temp3 + V[1] * 2).Arc(temp3, new Size(BottomWidth / 2, BottomHeight), SweepDirection.Clockwise)
                .Line(V[4]);
            // 顶部椭圆
            context.From(temp1).Arc(temp2, new Size(TopWidth / 2, TopHeight), SweepDirection.Clockwise)
                .Arc(temp1, new Size(TopWidth / 2, TopHeight), SweepDirection.Clockwise);
        }

        /// <summary>
        /// 绘制虚线路径
        /// </summary>
        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            context.From(new Point(0, -V[5].Y)).Arc(V[1] * 2, new Size(BottomWidth / 2, BottomHeight), SweepDirection.Clockwise);
        }
    }
}
