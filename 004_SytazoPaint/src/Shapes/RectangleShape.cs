/*
 * A 150 by 150 rectangle whose four key points are its corners, clockwise from the top-left.
 */
using System.Windows;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Shapes
{
    class RectangleShape : ShapeBase
    {
        public RectangleShape()
        {
            Size = new System.Windows.Size(150, 150);
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(150, 0),
                new Point(150, 150),
                new Point(0, 150)
            };
        }

        protected override void SetTextLocationInfo()
        {
            // A 20-unit margin is used once the width reaches 140, otherwise 6/7 of the width: 150
            // gives 130, and 70 gives 60.
            if (1.0 / 7 * Size.Width >= 20)
                TextLocationInfo.Width = Size.Width - 20;
            else
                TextLocationInfo.Width = 6.0 / 7 * Size.Width;
        }
    }
}
