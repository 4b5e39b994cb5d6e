/*
 * Builds a regular polygon whose vertex count comes from the Sides dependency property, which
 * defaults to 5. The vertices lie on a circle of radius 75 centered at (75, 75). Sides accepts
 * only values of 3 or more, and each change regenerates the key points through CreatePolygon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 基本多边形形状
    /// </summary>
    class PolygonShape : ShapeBase
    {
        public PolygonShape()
        {
            CreatePolygon();
        }

        public void CreatePolygon()
        {
            // Regenerating replaces every key point, so edits to the previous points are lost;
            // RefreshKeyPoints then updates the shape from the new ones.
            KeyPoints = new System.Windows.Media.PointCollection(GetRegularPolygonPoints(Sides, 75, 75, 75));
            RefreshKeyPoints();
        }

        /// <summary>
        /// 得到正多边形形状点集
        /// </summary>
        /// <param name="sideCount"></param>
        /// <param name="middleX"></param>
        /// <param name="middleY"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public List<Point> GetRegularPolygonPoints(int sideCount, int middleX, int middleY, int length)
        {
            var keyPoints = new List<Point>();
            double angle, angleMax;
            // Odd counts start at -π/2, which is the top because screen Y grows downward, so a
            // vertex points up; even counts start at the left (-π). Example: 4 sides, radius 75
            // and center (75, 75) give (0, 75), (75, 0), (150, 75), (75, 150).
            if (sideCount % 2 == 0)
            {
                angle = -Math.PI;
                angleMax = Math.PI;
            }
            else
            {
                angle = -Math.PI / 2;
                angleMax = Math.PI / 2 * 3;
            }
            var angleStep = Math.PI * 2 / sideCount;
            while (angle < angleMax)
            {
                var x = (float)(Math.Cos(angle) * length + middleX);
                var y = (float)(Math.Sin(angle) * length + middleY);
                // The count check stops rounding in the summed angle from adding an extra vertex
                // if the loop runs one step more than sideCount.
                if (keyPoints.Count < sideCount)
                    keyPoints.Add(new Point(x, y));
                angle += angleStep;
            }
            return keyPoints;
        }

        public int Sides
        {
            get { return (int)GetValue(SidesProperty); }
            set { SetValue(SidesProperty, value); }
        }

        public static readonly DependencyProperty SidesProperty =
            DependencyProperty.Register("Sides", typeof(int), typeof(PolygonShape),
            new PropertyMetadata(5, SidesChanged), SidesChangedCallback);

        protected override void SetTextLocationInfo()
        {
            // Text width is 60% of the shape width; for example, 150 gives 90.
            TextLocationInfo.Width = 0.6 * Size.Width;
        }

        private static bool SidesChangedCallback(object value)
        {
            var heptagon = (int)value;
            // Values below 3 fail validation, so SetValue throws and the property keeps its old
            // value.
            return heptagon >= 3;
        }

        private static void SidesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var polygon = d as PolygonShape;
            if (polygon == null)
                return;
            polygon.Sides = (int)e.NewValue;
            polygon.CreatePolygon();
        }
    }
}
