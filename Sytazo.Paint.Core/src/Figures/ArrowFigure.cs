/*
 * Draws a line from StartPoint to EndPoint with two short barbs at EndPoint, and is marked with
 * SavableTypeExport under Arrow and ArrowFigure. Each barb end is EndPoint plus the result of
 * AdjustArrowVector. That method turns a fixed base vector to the line's direction, scales it by
 * Thickness and caps it at a quarter of the line's Length. Drawing, hit testing and bounds all
 * read the same two barb properties, so they stay in step when the line moves.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Sytazo.IO;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面图形：箭头
    /// </summary>
    [SavableTypeExport("Arrow", "ArrowFigure")]
    public class ArrowFigure : LineFigureBase
    {
        /// <summary>
        /// 最小箭头尺寸与总长的比值
        /// </summary>
        private const double MinArrowLenghtRatio = 1.0 / 4.0;

        /// <summary>
        /// Before rotation the two barb vectors are (-5, 3) and (-5, -3): 5 back from the tip and 3
        /// to either side.
        /// </summary>
        private const double DefaultArrowWidth = 3.0;

        private const double DefaultArrowHeight = 5.0;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ArrowFigure()
            : base(2)
        {
        }

        /// <summary>
        /// 箭头线左侧端点
        /// </summary>
        public SlidePoint LeftArrorEndPoint
        {
            get
            {
                Vector value = new Vector(-DefaultArrowHeight, DefaultArrowWidth);
                return this.EndPoint + AdjustArrowVector(value);
            }
        }

        /// <summary>
        /// 箭头线右侧端点
        /// </summary>
        public SlidePoint RightArrorEndPoint
        {
            get
            {
                Vector value = new Vector(-DefaultArrowHeight, -DefaultArrowWidth);
                return this.EndPoint + AdjustArrowVector(value);
            }
        }

        /// <summary>
        /// 根据段与直线方向调整参数值
        /// </summary>
        /// <param name="vector">箭头线向量两个点计算出来的向量这里是该向量顺时针旋转45边平移之后的结果</param>
        /// <returns></returns>
        private SlideVector AdjustArrowVector(Vector vector)
        {
            // 将直线平移至原点，然后用向量偏移实现，根此时向量的方位在第二第三象限做计算偏移量,其他状态可以照此方法计算
            double angle = Vector.AngleBetween(this.EndPoint - this.StartPoint, new Vector(1.0, 0.0));
            // Vector.AngleBetween gives the signed angle in degrees from the line's direction to
            // the x axis. The base vector is rotated by that angle and then multiplied by
            // Thickness, so thicker lines get larger barbs.
            vector = vector.Rotate(angle) * this.Thickness;
            // When Length is under four times the barb length, the barb is shrunk to Length / 4 in
            // the same direction. Example: a barb 12 long on a line of Length 20 is capped (20 <
            // 48) and becomes 5 long. A zero Thickness gives a zero vector, which never triggers
            // the cap.
            if (this.Length < vector.Length / MinArrowLenghtRatio)
            {
                // 处理线段与箭头长度关系不恰当的处理
                vector = vector / vector.Length * this.Length * MinArrowLenghtRatio;
            }

            return (SlideVector)vector;
        }

        #region FigureBase abstract methods

        /// <summary>
        /// 绘图图形
        /// </summary>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            context.BeginFigure(StartPoint, true, true);
            context.LineTo(EndPoint, true, true);

            // Each barb starts its own figure at EndPoint, so it is not joined to the previous
            // segment. Closing a two-point figure only retraces the same stroke.
            context.BeginFigure(EndPoint, true, true);
            context.LineTo(LeftArrorEndPoint, true, true);

            context.BeginFigure(EndPoint, true, true);
            context.LineTo(RightArrorEndPoint, true, true);
        }

        /// <summary>
        /// 获取设置碰撞检测点
        /// </summary>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(System.Windows.UIElement relativeTo)
        {
            return base.GetCustomizedHitTestPoints(relativeTo)
                .Concat(this.EndPoint.GetInterpolatedPoints(this.LeftArrorEndPoint, 2.0, true))
                .Concat(this.EndPoint.GetInterpolatedPoints(this.RightArrorEndPoint, 2.0, true));
        }

        /// <summary>
        /// 根据退化点正交构建矩形
        /// </summary>
        /// <returns>矩形</returns>
        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            List<SlidePoint> temp = new List<SlidePoint>();
            temp.Add(this.StartPoint);
            temp.Add(this.EndPoint);
            temp.Add(this.LeftArrorEndPoint);
            temp.Add(this.RightArrorEndPoint);

            double minX = Double.MaxValue;
            double maxX = Double.MinValue;
            double minY = Double.MaxValue;
            double maxY = Double.MinValue;
            foreach (var point in temp)
            {
                if (point.X > maxX)
                {
                    maxX = point.X;
                }

                if (point.X < minX)
                {
                    minX = point.X;
                }

                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }

                if (point.Y < minY)
                {
                    minY = point.Y;
                }
            }

            // Builds an axis-aligned box over the shaft ends and both barb ends, then grows it by
            // half the Thickness on every side so the stroke width is included; Thickness 4 adds 2
            // each way.
            SlideRect rect = new SlideRect(new SlidePoint(minX, minY), 
                new SlidePoint(maxX, maxY));
            double radius = this.Thickness / 2;
            return new SlideRect(new SlidePoint(rect.Location.X - radius, rect.Location.Y - radius), new SlidePoint(rect.BottomRight.X + radius, rect.BottomRight.Y + radius));
        }
        #endregion
    }
}
