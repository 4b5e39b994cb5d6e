/*
 * A right triangle that inherits the drawing, dragging and saving of TriangleShape. It changes
 * only the starting key points, where the text editor sits, and how mirroring moves the apex
 * handle.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 直角三角形
    /// 继承于原始类实现
    /// </summary>
    internal class RightTriangleShape : TriangleShape
    {
        public RightTriangleShape()
        {
            // Key point 0 is the apex handle that TriangleShape.DrawPreviewGeometry slides along
            // the top edge. It starts at x 0, straight above the corner (0,150), so the left leg
            // is vertical.
            KeyPoints = new PointCollection
            {
                new Point(0, 0), // 顶点
                new Point(150, 150),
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
            // The text box is 40% of the width and sits a third of the way down. The container is
            // shifted by the apex X minus half the width: at width 150 with the apex at 0, the
            // shift is -75.
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.4 * size.Width,
                Margin = new Thickness(0, (1 / 3.0) * size.Height, 0, 0),
                ContainerMargin = new Thickness(KeyPoints[0].X - size.Width / 2, 0, 0, 0)
            };
        }

        /// <summary>
        /// 清空和设置控制点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // The apex is the only handle, stored under id 0, which is the index
            // DrawPreviewGeometry later receives.
            ControlPoints.Clear();
            // 第一个点为编辑点
            ControlPoints.Add(0, KeyPoints.First());
        }



        /// <summary>
        /// 设置对称
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // This reflects the apex across the vertical middle line. At width 150, x 0 becomes
            // 150, so the apex now stands over the corner (150,150) and the right angle moves to
            // that side.
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            
            // The geometry is rebuilt first. The handle is then recreated from the moved key
            // point, and the text is placed against the new apex X.
            RedrawGeometry();
            ClearAndSetControlPoints();
            SetTextLocationInfo();
        }
    }
}
