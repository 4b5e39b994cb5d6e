/*
 * Scales a shape's position and size from slide points to target units. Left and Width are
 * multiplied by the x scale and Top and Height by the y scale, and the results are returned as a
 * ShapePropertys whose position is in Thickness.Left and Top.
 */
using System.Windows;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    /// <summary>
    /// 格式化Shape的Top Left Width Height
    /// 并做了缩放处理
    /// </summary>
    public class ShapePropertyFormat
    {
        /// <summary>
        /// 宽度缩放比
        /// </summary>
        private readonly double _xscale = 1;
        /// <summary>
        /// 高度缩放比
        /// </summary>
        private readonly double _yscale = 1;
        /// <summary>
        /// E.g. xscale 2 maps a shape at Left 100, Width 50 to Left 200, Width 100.
        /// </summary>
        public ShapePropertyFormat(double xscale, double yscale)
        {
            _xscale = xscale;
            _yscale = yscale;
        }

        /// <summary>
        /// 格式化Shape
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        public ShapePropertys Formate(Shape shape)
        {           
            return new ShapePropertys()
            {
                Thickness = new Thickness()
                {
                    Top = shape.Top * _yscale,
                    Left = shape.Left * _xscale,
                },
                Height = shape.Height * _yscale,
                Width = shape.Width * _xscale
            };           
        }
    }

    /// <summary>
    /// 格式化结果
    /// </summary>
    public class ShapePropertys
    {
        /// <summary>
        /// Only Left and Top are set; Right and Bottom stay 0.
        /// </summary>
        public Thickness Thickness { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }
    }
}
