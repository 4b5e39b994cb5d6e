/*
 * An equilateral triangle whose one editable feature is the apex, key point 0. The apex slides
 * along the top edge while the two base corners stay put. Dragging moves both the apex and its
 * handle. Saving stores the apex X as a fraction of the width, and loading turns that fraction
 * back into an X for the current width. Mirroring reflects the apex across the vertical middle.
 * RightTriangleShape derives from this class and changes the starting points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 等边三角形实现
    /// </summary>
    internal class TriangleShape : ShapeBase
    {
        public TriangleShape()
        {
            // 2/根号3*sideLength+base/2
            double topX = 150 / Math.Pow(3, 0.5);
            // topX = 150/√3 ≈ 86.6, so the base spans 0 to 173.2 and the height is 150, which
            // equals 173.2·√3/2. All three sides are therefore equal, with the apex over the base
            // middle.
            KeyPoints = new PointCollection
            {
                new Point(topX, 0), // 顶点
                new Point(topX * 2, 150),
                new Point(0, 150),
            };
        }


        /// <summary>
        /// 更新文本编辑器的位置信息
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text box is half the width and sits a sixth of the way down. The container is
            // shifted so that the box follows the apex X rather than the shape's left edge.
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.5 * size.Width,
                Margin = new Thickness(0, (1 / 6.0) * size.Height, 0, 0),
                ContainerMargin = new Thickness(KeyPoints.First().X - size.Width / 2, 0, 0, 0)
            };
        }
        
        /// <summary>
        /// 清空和设置控制点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // 第一个点为编辑点
            ControlPoints.Add(0, KeyPoints.First());
        }

        /// <summary>
        /// 绘制预览几何
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // An index with no matching key point is ignored.
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }

            // 纵向编辑点根据横向匀速移动
            double xValue = point.X;
            // X is held within 0 to Size.Width, and the drag's Y is discarded, so the apex always
            // stays on the top edge at y 0.
            if (point.X < 0)
            {
                xValue = 0;
            }
            else if (point.X > Size.Width)
            {
                xValue = Size.Width;
            }
            Point editPoint = new Point(xValue, 0);
            KeyPoints[index] = editPoint;

            // The existing handle is updated in place, so it follows the cursor without rebuilding
            // the handle set.
            ControlPoints[index] = editPoint;

            RedrawGeometry();
            SetTextLocationInfo();
        }

        /// <inheritdoc />
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry saveInfo = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(1)
            };
            // The apex X is saved as a fraction of the width: 86.6 / 173.2 gives 0.5 for the
            // default shape.
            saveInfo.Adjusts.Add(new AdjustSaveInfo { Id = "0", ScaleX = ControlPoints[0].X / Size.Width });
            return saveInfo;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }
            var preInfo = saveInfo.Geometry as PresetGeometry;
            var adjusts = preInfo?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // This reverses the save: 0.5 at width 173.2 gives x 86.6, and Y is kept. Only the key
            // point changes here; the handle and geometry are left untouched.
            this.KeyPoints[0] = new Point(adjusts[0].ScaleX * Size.Width, KeyPoints[0].Y);
        }



        /// <summary>
        /// 设置对称
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // 修改关键点 进而修改图形
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            
            // The geometry is redrawn before the handle is rebuilt from the moved key point, and
            // the text is placed after both.
            RedrawGeometry();
            ClearAndSetControlPoints();
            SetTextLocationInfo();
        }
    }
}
