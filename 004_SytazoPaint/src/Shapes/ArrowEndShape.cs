/*
 * Builds a single-headed arrow from seven key points and reshapes it through two handles: handle 0
 * moves the shaft's top edge up and down, and handle 2 moves the head's base left and right. Shaft
 * thickness is stored directly in the key-point Y values, which are kept symmetric about the
 * horizontal middle. Head length is stored as _arrowScale, a multiple of MinValue, and every
 * redraw first re-derives the X of the head-base points from it, so head length can only be
 * changed through _arrowScale. Saving and loading turn these two values into size-relative adjust
 * entries.
 */
using Sytazo.Storage.Standard;
using System;
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 实现单向箭头
    /// </summary>
    internal class ArrowEndShape : ShapeBase
    {
        /// <summary>
        /// 箭头头部水平宽度与 MinValue 的比例
        /// </summary>
        private double _arrowScale = 0.6;
        public ArrowEndShape()
        {
            // Points run clockwise from the shaft's top-left corner (0) through the head base top
            // (1), head top (2), tip (3), head bottom (4) and head base bottom (5) to the shaft's
            // bottom-left corner (6), on a default 150 by 60 layout.
            KeyPoints = new System.Windows.Media.PointCollection()
            {
                new Point(0, 20),
                new Point(110, 20),
                new Point(110, 0),
                new Point(150, 30),
                new Point(110, 60),
                new Point(110, 40),
                new Point(0, 40)
            };
        }
        public override void RedrawGeometry()
        {
            SetArrowPoints(MinValue);
            base.RedrawGeometry();
        }

        /// <summary>
        /// 设置箭头的显示
        /// </summary>
        /// <param name="minValue"></param>
        private void SetArrowPoints(Double minValue)
        {
            // These four points lie on the head's base line; only their X changes here, so a shaft
            // thickness set by dragging is kept.
            var pointIndexes = new System.Collections.Generic.List<int>
            {
                1,
                2,
                4,
                5
            };
            // When not mirrored, the head base lies _arrowScale * minValue in from the right edge,
            // with a floor of 0; e.g. width 150, minValue 60 and scale 0.6 give 150 - 36 = 114.
            var newX = Size.Width - _arrowScale * minValue;
            if (!IsMirror)
            {
                newX = newX < 0 ? 0 : newX;
            }
            else
            {
                newX = _arrowScale * minValue;
                newX = newX > Size.Width ? Size.Width : newX;
            }
            foreach (var pointIndex in pointIndexes)
            {
                KeyPoints[pointIndex] = new Point(newX, KeyPoints[pointIndex].Y);
            }
        }

        /// <summary>
        /// 清理及构造输入点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // Control points are keyed by key-point index: 0 is the shaft corner and 2 is on the
            // head-base line, at the same clamped X that SetArrowPoints uses, so the handle
            // matches the drawn head.
            ControlPoints.Clear();
            var newX = Size.Width - _arrowScale * MinValue;
            if (!IsMirror)
            {
                newX = newX < 0 ? 0 : newX;
            }
            else
            {
                newX = _arrowScale * MinValue;
                newX = newX > Size.Width ? Size.Width : newX;
            }
            ControlPoints.Add(0,KeyPoints[0]);
            ControlPoints.Add(2,new Point(newX, KeyPoints[2].Y));
        }

        /// <summary>
        /// 根据拖动改变后输入点，改变形状
        /// </summary>
        /// <param name="index">绘制开始点拖动</param>
        /// <param name="point">绘制结束点拖动</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count )
            {
                return;
            }
            // Handle 0 moves only vertically and handle 2 only horizontally; the other coordinate
            // comes from the current control point.
            var newx = index == 0 ? ControlPoints[index].X : point.X;
            var newy = index == 0 ? point.Y : ControlPoints[index].Y;

            if (index == 2)
            {
                if (newx < 0)
                {
                    newx = 0;
                }
                else if (newx > Size.Width)
                {
                    newx = Size.Width;
                }
            }
            else
            {
                // The shaft edge stays in the upper half, so the mirrored bottom edge computed
                // below never crosses it; e.g. with height 60, a drag to y 45 is clamped to 30.
                if (newy < 0)
                {
                    newy = 0;
                }
                else if (newy > Size.Height / 2)
                {
                    newy = Size.Height / 2;
                }
            }
           
            var newPoint = new Point(newx, newy);
            KeyPoints[index] = newPoint;
            ControlPoints[index] = newPoint;
            // verNum is the index mirrored through the point list; for index 0 it is 6, so points
            // 6 and 5 get the bottom edge Height - newy and point 1 shares the top edge.
            var verNum = KeyPoints.Count - index - 1;
            if (index == 0)
            {
                KeyPoints[verNum] = new Point(KeyPoints[verNum].X, Size.Height - newy);
                KeyPoints[verNum - 1] = new Point(KeyPoints[verNum - 1].X, Size.Height - newy);
                KeyPoints[index + 1] = new Point(KeyPoints[index + 1].X, newy);
            }
            else
            {
                if (!IsMirror)
                {
                    // Head length is stored as a ratio, e.g. width 150, a drag to x 120 and
                    // MinValue 60 give (150 - 120) / 60 = 0.5; RedrawGeometry then moves all four
                    // head-base points to match.
                    _arrowScale = (Size.Width - newPoint.X) / MinValue;
                }
                else
                {
                    _arrowScale = newPoint.X / MinValue;
                }
            }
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
            // The order is shaft (Id 0, top edge as a fraction of height) then head (Id 2);
            // SetGeometrySaveInfo reads the entries by position, not by Id.
            presetGeometry.Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo(){Id = "0",ScaleY = KeyPoints[0].Y / Size.Height},
                new AdjustSaveInfo(){Id = "2",ScaleX = _arrowScale}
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
            // Points 0 and 1 get the top edge and points 5 and 6 get the bottom edge; e.g. ScaleY
            // 1/3 with height 60 gives 20 and 40. This method does not redraw.
            var indexs = new System.Collections.Generic.List<int>
            {
                0,
                1,
                5,
                6
            };
            foreach (var index in indexs)
            {
                if (index < 2)
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, adjustInfos[0].ScaleY * Size.Height);
                }
                else
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjustInfos[0].ScaleY) * Size.Height);
                }
            }
            _arrowScale = adjustInfos[1].ScaleX;
        }

        /// <summary>
        /// 对图形进行镜像
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            // The ratio is recomputed from the mirrored point 2 before the control points and
            // geometry are rebuilt, because both of them read _arrowScale.
            if (IsMirror)
            {
                _arrowScale = KeyPoints[2].X / MinValue;
            }
            else
            {
                _arrowScale = (Size.Width - KeyPoints[2].X) / MinValue;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
