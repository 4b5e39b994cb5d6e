/*
 * Right triangle with default key points (0,0), (150,150) and (0,150). Its single control point
 * follows the first key point. Mirroring flips that point across the width, then redraws and
 * resets the control point and text layout.
 */
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Shapes
{
    internal class RightTriangleShape: TriangleShape
    {
        public RightTriangleShape()
        {
            KeyPoints = new System.Windows.Media.PointCollection
            {
                new Point(0, 0),
                new Point(150, 150),
                new Point(0, 150)
            };
        }

        protected override void SetTextLocationInfo()
        {
            TextLocationInfo.Width = 0.4 * Size.Width;
            TextLocationInfo.Margin = new Thickness(0, (1.0 / 3) * Size.Height, 0, 0);
            // The container's left margin is the first key point's X minus half the width.
            TextLocationInfo.ContainerMargin = new Thickness(KeyPoints.First().X - Size.Width / 2, 0,0,0);
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints.First());
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            //修正坐标
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            RedrawGeometry();
            ClearAndSetControlPoints();
            SetTextLocationInfo();
        }
    }


}
