/*
 * A three-point figure that can also draw its circumcircle and incircle, marked with
 * SavableTypeExport under Triangle. Circle centers and radii are recomputed from Points on every
 * read, so they follow the current vertices. The two visibility flags redraw the figure when set
 * and are saved with it. While the circumcircle is shown, the permitted transform becomes
 * FixedRatioTransform.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面图形：三角形
    /// </summary>
    [SavableTypeExport("Triangle")]
    public class Triangle : PolygonFigureBase, IPermittedTransform
    {
        /// <summary>
        /// 内圆绘制参数
        /// </summary>
        private bool _isInCircleVisible;

        /// <summary>
        /// 外圆绘制参数
        /// </summary>
        private bool _isCircumcircleVisible;

        #region Public Methods

        public PermittedTransforms PermittedTransform
        {
            get
            {
                if (IsCircumcircleVisible)
                {
                    return PermittedTransforms.FixedRatioTransform;
                }

                return PermittedTransforms.FreeTransform;
            }
        }

        /// <summary>
        /// 内圆绘制参数
        /// </summary>
        public bool IsInCircleVisible
        {
            get
            {
                return _isInCircleVisible;
            }

            set
            {
                this._isInCircleVisible = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// 外圆绘制参数
        /// </summary>
        public bool IsCircumcircleVisible
        {
            get
            {
                return _isCircumcircleVisible;
            }

            set
            {
                this._isCircumcircleVisible = value;
                this.InvalidateVisual();
            }
        }

        #endregion

        #region 用于派生的公共属性

        /// <summary>
        /// 内接圆圆心
        /// </summary>
        public SlidePoint IncircleCenter
        {
            get
            {
                // The incenter averages the vertices, weighting each by the length of the side
                // opposite it; num1 is opposite Points[0], and so on. For (0,0), (4,0), (0,3) the
                // sides are 5, 3 and 4, so x = 12/12 = 1 and y = 12/12 = 1. If all three points
                // coincide, the sum is 0 and both coordinates are NaN.
                double num1 = (this.Points[1] - this.Points[2]).Length;
                double num2 = (this.Points[0] - this.Points[2]).Length;
                double num3 = (this.Points[0] - this.Points[1]).Length;

                double x = (num1 * this.Points[0].X + num2 * this.Points[1].X + num3 * this.Points[2].X) / (num1 + num2 + num3);
                double y = (num1 * this.Points[0].Y + num2 * this.Points[1].Y + num3 * this.Points[2].Y) / (num1 + num2 + num3);

                return new SlidePoint(x, y);
            }
        }

        /// <summary>
        /// 内接圆半径
        /// </summary>
        public double IncircleRadius
        {
            get
            {
                double num1 = (this.Points[0] - this.Points[1]).Length;
                double num2 = (this.Points[0] - this.Points[2]).Length;
                double num3 = (this.Points[1] - this.Points[2]).Length;

                // Heron's formula gives the area from the half perimeter, and the inradius is the
                // area divided by the half perimeter. For the 3-4-5 triangle s = 6 and the area is
                // 6, so the result is 1.
                double num4 = (num1 + num2 + num3) / 2;
                double num5 = Math.Sqrt(num4 * (num4 - num1) * (num4 - num2) * (num4 - num3));

                return 2 * num5 / (num1 + num2 + num3);
            }
        }

        /// <summary>
        /// 外接园圆心
        /// </summary>
        public SlidePoint CircumcircleCenter
        {
            get
            {
                // Finds the circumcenter by solving the two perpendicular-bisector equations
                // relative to Points[0]. num13 is twice the signed cross product of the edges, and
                // its sign is flipped before Y is computed. For (0,0), (4,0), (0,3): num11 = 9,
                // num12 = 16 and num13 = -24, so X = -48 / -24 = 2 and Y = 36 / 24 = 1.5.
                // Collinear points make num13 zero, so the results are infinite or NaN rather than
                // an exception.
                double num11 = Math.Pow(this.Points[2].Y, 2) - Math.Pow(this.Points[0].Y, 2) + Math.Pow(this.Points[2].X, 2) - Math.Pow(this.Points[0].X, 2);
                double num12 = Math.Pow(this.Points[1].Y, 2) - Math.Pow(this.Points[0].Y, 2) + Math.Pow(this.Points[1].X, 2) - Math.Pow(this.Points[0].X, 2);
                double num13 = 2 * (this.Points[2].X - this.Points[0].X) * (this.Points[1].Y - this.Points[0].Y) - 2 * (this.Points[1].X - this.Points[0].X) * (this.Points[2].Y - this.Points[0].Y);

                double tempX = ((this.Points[1].Y - this.Points[0].Y) * num11 - (this.Points[2].Y - this.Points[0].Y) * num12) / num13;
                num13 = -num13;
                double tempY = ((this.Points[1].X - this.Points[0].X) * num11 - (this.Points[2].X - this.Points[0].X) * num12) / num13;

                return new SlidePoint(tempX, tempY);
            }
        }

        /// <summary>
        /// 外接圆半径
        /// </summary>
        public double CircumcircleRadius
        {
            get
            {
                double num1 = (this.Points[0] - this.Points[1]).Length;
                double num2 = (this.Points[0] - this.Points[2]).Length;
                double num3 = (this.Points[1] - this.Points[2]).Length;

                double num4 = (num1 + num2 + num3) / 2;
                double num5 = Math.Sqrt(num4 * (num4 - num1) * (num4 - num2) * (num4 - num3));

                // The circumradius is the product of the sides over four times the Heron area:
                // 3·4·5 / 24 = 2.5 for the 3-4-5 triangle. A zero area gives infinity or NaN.
                return num1 * num2 * num3 / (4 * num5);
            }
        }

        #endregion

        /// <summary>
        /// 绘制图形
        /// </summary>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            base.DrawGeometry(context);

            // The circles are drawn in the same rotation sense as the polygon's points, so their
            // winding matches the triangle's outline.
            SweepDirection direction = this.ArePolygonPointsInClockwiseOrder() ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            if (this.IsCircumcircleVisible)
            {
                context.DrawCircle(this.CircumcircleCenter, this.CircumcircleRadius, direction);
            }

            if (this.IsInCircleVisible)
            {
                context.DrawCircle(this.IncircleCenter, this.IncircleRadius, direction);
            }
        }

        /// <summary>
        /// 重构拖动绘制，拖动不再经过鼠标绘制通过计算，
        /// 也就是说绘制四点的时候没有延续性，在下一帧直接跳至下一点（手绘为代表）
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
        }

        /// <summary>
        /// 获取设置碰撞检测点
        /// </summary>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(System.Windows.UIElement relativeTo)
        {
            if (this.IsCircumcircleVisible)
            {
                // Only the circumcircle adds hit-test points, sampled around it with the argument
                // 2.0, and they come before the base figure's points; the incircle adds none.
                // Because this is an iterator, the points are computed from the vertices at
                // enumeration time.
                foreach (SlidePoint point in this.CircumcircleCenter.GetInterpolatedPoints(this.CircumcircleRadius, 2.0))
                { 
                    yield return point; 
                }
            }

            foreach (SlidePoint point in base.GetCustomizedHitTestPoints(relativeTo))
            {
                yield return point;
            }
        }

        public override SaveInfo GetObjectData()
        {
            SaveInfo info = base.GetObjectData();
            info.SetBoolean("IsCircumcircleVisible", IsCircumcircleVisible);
            info.SetBoolean("IsInCircleVisible", IsInCircleVisible);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            // Missing flags load as false. Each setter calls InvalidateVisual, and both flags are
            // set before base.SetObjectData restores the points.
            this.IsCircumcircleVisible = info.GetBoolean("IsCircumcircleVisible", false);
            this.IsInCircleVisible = info.GetBoolean("IsInCircleVisible", false);
            base.SetObjectData(info);
        }

        #region Construction

        /// <summary>
        /// 构造函数
        /// </summary>
        protected Triangle()
            : base(3, true)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Triangle(IEnumerable<SlidePoint> points)
            : base(3, true)
        {
            // Replaces whatever the base constructor put in Points with the given sequence, whose
            // count is not checked. The vertex-based properties read indexes 0 to 2, so fewer than
            // three points makes them throw.
            this.Points.Clear();
            this.Points.AddRange(points);
        }


        #endregion
    }
}
