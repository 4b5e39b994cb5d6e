/*
 * Builds a double-headed arrow from ten key points with two handles: handle 1 sets the length of
 * both heads and handle 3 sets shaft thickness. Both heads share one length, _arrowScale times
 * MinValue, capped at half the width, and every redraw re-derives the head-base X values from it.
 * Thickness is stored directly in the shaft points' Y values, kept symmetric about the middle.
 * Saving writes the ratio and the thickness as a fraction of height, and loading reads them back
 * by list position.
 */
using Sytazo.Storage.Standard;
using System;
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 实现双向箭头
    /// </summary>
    internal class ArrowStartEndShape : ShapeBase
    {
        /// <summary>
        /// 箭头头部水平宽度与 MinValue 的比例
        /// </summary>
        private double _arrowScale = 0.5;

        public ArrowStartEndShape()
        {
            // Points run clockwise from the left tip (0): left head top (1), left head base on the
            // shaft top (2), right head base on the shaft top (3), right head top (4), right tip
            // (5), right head bottom (6), shaft bottom at right (7) and left (8), and left head
            // bottom (9).
            KeyPoints = new System.Windows.Media.PointCollection()
            {
                new Point(0, 30),
                new Point(40, 0),
                new Point(40, 20),
                new Point(110, 20),
                new Point(110, 0),
                new Point(150, 30),
                new Point(110, 60),
                new Point(110, 40),
                new Point(40, 40),
                new Point(40, 60)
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
            var pointIndexes1 = new System.Collections.Generic.List<int>
            {
                1,
                2,
                8,
                9
            };
            var pointIndexes2 = new System.Collections.Generic.List<int>
            {
                3,
                4,
                6,
                7
            };
            // The left head base sits at this X and the right one at Width - X; the cap at Width /
            // 2 lets the two bases meet at most in the middle. E.g. width 150, minValue 60 and
            // scale 0.5 put the bases at 30 and 120.
            var newX = _arrowScale * minValue;
            newX = newX > Size.Width / 2 ? Size.Width / 2 : newX;
            foreach (var pointIndex in pointIndexes1)
            {
               KeyPoints[pointIndex] = new Point(newX, KeyPoints[pointIndex].Y);
            }
            foreach (var pointIndex in pointIndexes2)
            {
                KeyPoints[pointIndex] = new Point(Size.Width - newX, KeyPoints[pointIndex].Y);
            }
        }

        /// <summary>
        /// 清理及构造输入点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // Handle 1 sits on the left head's top corner and handle 3 on the shaft top at the
            // right head base, both using the clamped head length.
            ControlPoints.Clear();
            var newX = _arrowScale * MinValue;
            newX = newX > Size.Width / 2 ? Size.Width / 2 : newX;
            ControlPoints.Add(1,new Point(newX,KeyPoints[1].Y));
            ControlPoints.Add(3,new Point(Size.Width-newX,KeyPoints[3].Y));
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
            // Handle 1 moves only horizontally and handle 3 only vertically.
            var newx = index == 1 ? point.X : ControlPoints[index].X;
            var newy = index == 1 ? ControlPoints[index].Y : point.Y;

            if (index == 1)
            {
                if (newx < 0)
                {
                    newx = 0;
                }
                else if (newx > Size.Width / 2)
                {
                    newx = Size.Width / 2;
                }
            }
            else
            {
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
            if (index == 1)
            {
                // Head length is stored as a ratio to MinValue, and handle 3 moves to the mirrored
                // X so it stays on the right head base.
                _arrowScale = newPoint.X / MinValue;
                ControlPoints[3] = new Point(Size.Width - newx, KeyPoints[3].Y);   
            }
            else
            {
                // Points 2 and 3 share the shaft's top edge, and points 7 and 8 get Height - newy,
                // which keeps the shaft centred.
                KeyPoints[2] = new Point(KeyPoints[2].X, newy);
                KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - newy);
                KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - newy);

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
            // The order is head (Id 1) then shaft (Id 3); SetGeometrySaveInfo reads the entries by
            // position.
            presetGeometry.Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo(){Id = "1",ScaleX = _arrowScale},
                new AdjustSaveInfo(){Id = "3",ScaleY = KeyPoints[3].Y / Size.Height}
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
            // Indices below 4 are on the top shaft edge and the rest on the bottom edge; e.g.
            // ScaleY 1/3 with height 60 gives 20 and 40. This method does not redraw.
            var indexs = new System.Collections.Generic.List<int>
            {
                2,
                3,
                7,
                8
            };
            foreach (var index in indexs)
            {
                if (index < 4)
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, adjustInfos[1].ScaleY * Size.Height);
                }
                else
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjustInfos[1].ScaleY) * Size.Height);
                }
            }
            _arrowScale = adjustInfos[0].ScaleX;
        }
    }
}
