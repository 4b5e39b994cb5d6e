/*
 * Draws an elliptical speech bubble as the union of a CircleWidth by CircleHeight ellipse and a
 * triangle whose tip is the single drag handle. The tip is stored as the fractions _scaleX and
 * _scaleY of the circle size, so it keeps its relative place when the bubble is resized. The
 * triangle's base is a chord through the centre, perpendicular to the line from the centre to the
 * tip. Dragging and mirroring update the fractions and redraw; loading sets the fractions and the
 * size without redrawing.
 */
using Sytazo.Storage.Standard;
using System;
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 实现圆形气泡
    /// </summary>
    internal class CircleBubbleShape : ShapeBase
    {
        public double CircleWidth { get; set; }
        public double CircleHeight { get; set; }
        //宽度缩放因子
        private double _scaleX = 0.1;
        //高度缩放因子
        private double _scaleY = 1.13;
        //判断气泡指向是否默认水平或垂直方向是否合法
        private bool _isHorizon = true;

        /// <summary>
        /// Both methods called here are sealed, so these constructor calls cannot reach an override
        /// in a subclass; the default tip (15, 113) lies below the 150 by 100 ellipse.
        /// </summary>
        public CircleBubbleShape()
        {
            CircleWidth = 150;
            CircleHeight = 100;
            this.ClearAndSetControlPoints();
            this.RedrawGeometry();
        }

        public override sealed void RedrawGeometry()
        {
            System.Windows.Point tipPoint = new Point(_scaleX * CircleWidth, _scaleY * CircleHeight);
            double ellipseWidth = CircleWidth / 2;
            double ellipseHeight = CircleHeight / 2;
            var ellipseGeometry = new System.Windows.Media.EllipseGeometry(new Point(ellipseWidth, ellipseHeight), ellipseWidth, ellipseHeight);
            var streamGeometry = new System.Windows.Media.StreamGeometry();
            // The triangle runs from the tip to base end 1 and base end 2, and is filled and
            // closed so the union below treats it as a solid area.
            GetTrianglePoints(tipPoint, out Point trianglePoint1,out Point trianglePoint2);
            var context = streamGeometry.Open();
            context.BeginFigure(tipPoint, true, true);
            context.LineTo(trianglePoint1, true, true);
            context.LineTo(trianglePoint2, true, true);
            context.Close();
            // The union merges ellipse and triangle into one outline, so the part of the triangle
            // inside the ellipse leaves no inner edge.
            var pathGeometry = System.Windows.Media.Geometry.Combine(ellipseGeometry, streamGeometry, System.Windows.Media.GeometryCombineMode.Union, null);
            this.BaseGeometry =pathGeometry;
            InvalidateVisual();
            // SetSize runs after the geometry is built, and through the override below it also
            // updates the text width.
            SetSize(CircleWidth, CircleHeight);

        }

        /// <summary>
        /// 设置气泡指向宽度及方向
        /// </summary>
        /// <param name="bubblePoint"></param>
        /// <param name="trianglePoint1"></param>
        /// <param name="trianglePoint2"></param>
        private void GetTrianglePoints(Point bubblePoint,out Point trianglePoint1, out Point trianglePoint2)
        {
            var center = new Point(CircleWidth / 2, CircleHeight / 2);
            var bubbleVec = bubblePoint - center;
            var bubbleVecLen = Math.Pow(bubbleVec.X * bubbleVec.X + bubbleVec.Y * bubbleVec.Y, 0.5);
            // A tip exactly at the centre has no direction, so the triangle collapses to a point
            // and only the ellipse is drawn.
            if (bubbleVecLen == 0)
            {
                trianglePoint1 = center;
                trianglePoint2 = center;
                return;
            }
            // These are unit vectors perpendicular to the centre-to-tip line, one on each side;
            // e.g. the default tip (15, 113) minus the centre (75, 50) is (-60, 63), with length
            // 87, which gives about (0.72, 0.69) and (-0.72, -0.69).
            var point1Vec = new Vector(bubbleVec.Y / bubbleVecLen, -bubbleVec.X / bubbleVecLen);
            var point2Vec = new Vector(-bubbleVec.Y / bubbleVecLen, bubbleVec.X / bubbleVecLen);
            // E.g. a 150 by 100 bubble puts each base end 100 * 3 / 9 = 33.3 from the centre.
            var len = Math.Min(this.CircleWidth, this.CircleHeight) * 3 / 9.0; //三角形底边端点到中心距离，只与圆宽度及高度有关
            trianglePoint1 = center + point1Vec * len;
            trianglePoint2 = center + point2Vec * len;
        }

        /// <summary>
        /// 改变尺寸及编辑定位
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void SetSize(double width, double height)
        {
            base.SetSize(width,height);
            SetTextLocationInfo();
        }

        /// <summary>
        /// 改变圆的宽度时对宽度范围进行修正
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            TextLocationInfo.Width = 0.6 * CircleWidth;
        }

        /// <summary>
        /// 清空及构造输入点
        /// </summary>
        protected sealed override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, new Point(_scaleX * CircleWidth, _scaleY * CircleHeight));
        }

        /// <summary>
        /// 根据拖动改变后输入点，改变形状
        /// </summary>
        /// <param name="index">气泡指向点拖动</param>
        /// <param name="point"></param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if(index != 0)
            {
                return;
            }
            _isHorizon = true;
            // Points outside the circle give fractions outside 0 to 1, which are kept as they are.
            _scaleX = point.X / CircleWidth;
            _scaleY = point.Y / CircleHeight;
            var leftPoint = new Point(CircleWidth / 4, CircleHeight / 2);
            var rightPoint = new Point(CircleWidth * 3 / 4, CircleHeight / 2);
            // _isHorizon is cleared when the line from the tip to either midline reference point,
            // at a quarter or three quarters of the width, is within 20 degrees of horizontal;
            // e.g. tip (0, 50) on a 150 by 100 bubble gives angle 0, so false.
            var vec1 = leftPoint - point;
            var vec2 = rightPoint - point;
            var baseVec = new Vector(1, 0);
            var angle1 = Math.Abs(Vector.AngleBetween(vec1, baseVec));
            var angle2 = Math.Abs(Vector.AngleBetween(vec2, baseVec));
            if (angle1 < 20 || angle1 > 160 || angle2 < 20 || angle2 > 160)
            {
                _isHorizon = false;
            }
            ControlPoints[index] = point;
            RedrawGeometry();
        }

        /// <summary>
        /// 获取图形改变后的保存项
        /// </summary>
        /// <returns></returns>
        public override Geometry GetGeometrySaveInfo()
        {
            var presetGeometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString()
            };
            presetGeometry.Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo(){Id = "0",ScaleX = _scaleX,ScaleY = _scaleY}
            };            
            return presetGeometry;
        }

        /// <summary>
        /// 根据保存项设置图形属性
        /// </summary>
        /// <param name="saveInfo"></param>
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var geometry = saveInfo.Geometry as PresetGeometry;
            if (geometry == null)
            {
                return;
            }
            var adjustInfos = geometry.Adjusts;
            if (adjustInfos == null)
            {
                return;
            }
            _scaleX = adjustInfos[0].ScaleX;
            _scaleY = adjustInfos[0].ScaleY;
            // The size is taken from the saved shape, and this method does not redraw.
            CircleHeight = saveInfo.Height;
            CircleWidth = saveInfo.Width;
        }

        /// <summary>
        /// 对图形进行镜像
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // The tip flips across the vertical centre line, e.g. 0.1 becomes 0.9; the control
            // point is rebuilt from the new fraction after the redraw.
            _scaleX = 1 - _scaleX;
            RedrawGeometry();
            ClearAndSetControlPoints();
        }

    }
}
