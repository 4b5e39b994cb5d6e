/*
 * Draws a parallelogram whose slant is its one adjustable parameter. Dragging the handle moves the
 * top-left vertex and mirrors that move on the bottom-right one. The slant is saved as a share of
 * the width and rebuilt from it. Mirroring flips every vertex and then resets the handle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 平行四边形
    /// </summary>
    internal class Rhomboid : ShapeBase
    {
        public Rhomboid()
        {
            KeyPoints =
                new PointCollection
                {
                        new Point(50, 0), new Point(200, 0), new Point(150, 150), new Point(0, 150)
                };
        }

        /// <summary>
        /// 设置文本定位信息
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            // Text area is 60% of the width, e.g. 120 for the default 200.
            TextLocationInfo.Width = 0.6 * Size.Width;
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The single handle, key 0, sits on the first key point, which is the top-left vertex
            // before any mirroring.
            ControlPoints.Add(0, KeyPoints.First());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }

            var x = point.X;

            if (x < 0)
            {
                x = 0;
            }
            else if (x > Size.Width - 1)
            {
                x = Size.Width - 1;
            }

            var p = new Point(x, 0);

            // Only x of the drag is kept. The top-left vertex moves to (x,0) and the bottom-right
            // one to Size.Width - x, e.g. x 80 on a 200 wide shape gives (80,0) and (120,150);
            // Size is not recomputed.
            KeyPoints[0] = p;
            KeyPoints[2] = new Point(Size.Width - x, KeyPoints[2].Y);

            ControlPoints[index] = p;
            RedrawGeometry();
        }

        /// <summary>
        /// 获取Geometry保存信息
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                        new AdjustSaveInfo {Id = "0", ScaleX = KeyPoints[0].X / Size.Width},
                }
            };

            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }

            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // Only the first adjust is read. For example 0.25 with width 200 puts vertex 0 at x 50
            // and vertex 2 at x 150; nothing is redrawn here.
            var x = adjusts[0].ScaleX;

            KeyPoints[0] = new Point(x * Size.Width, KeyPoints[0].Y);
            KeyPoints[2] = new Point((1 - x) * Size.Width, KeyPoints[2].Y);
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;

            // The mirrored points are redrawn before the handle moves to the new first point.
            SetKeypointsSymmetry();
            RedrawGeometry();
            ClearAndSetControlPoints();
        }
    }
}
