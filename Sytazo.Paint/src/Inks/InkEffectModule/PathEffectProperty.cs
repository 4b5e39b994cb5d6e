using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 描边效果属性
    /// </summary>
    public class PathEffectProperty
    {
        /// <summary>
        /// 效果路径偏移位置
        /// </summary>
        public Vector Offset { get; set; }

        /// <summary>
        /// 获取或设置用于绘制几何图形填充的绘制，默认值为 Null。
        /// </summary>
        /// <returns> 用于绘制几何图形填充的笔刷。默认值为 Null。 </returns>
        public Brush Fill { get; set; }

        /// <summary>
        /// 获取或设置几何图形的笔刷，默认值为 Null。
        /// </summary>
        /// <returns> 几何图形的笔刷。默认值为 Null。 </returns>
        public Brush Stroke { get; set; }

        /// <summary>
        /// 获取或设置几何图形笔划的宽度，默认值为 0。
        /// </summary>
        /// <returns> 几何图形笔划的宽度。默认值为 0。 </returns>
        public double StrokeThickness { get; set; }
        /// <summary>
        /// 获取或设置一个值，该值指示应用于笔划的虚线图案。
        /// </summary>
        /// <returns> 一个 System.Windows.Media.DoubleCollection，用于指定应用于笔划的虚线样式。默认值为 Null。 </returns>
        public DoubleCollection StrokeDashArray { get; set; }

        /// <summary>
        /// 获取或设置一个值，该值指定虚线歘和圆点间隙开始应用于笔划处的距离。
        /// </summary>
        /// <returns> 虚线图案开始的处。默认值为 0.0。 </returns>
        public double StrokeDashOffset { get; set; }

        /// <summary>
        /// 获取或设置一个值，该值指定虚线末端的形状。
        /// </summary>
        /// <returns> System.Windows.Media.PenLineCap 值，它指定虚线末端的形状。默认值为 System.Windows.Media.PenLineCap.Flat。 </returns>
        public PenLineCap StrokeDashCap { get; set; }

        /// <summary>
        /// 用于计算偏移的边界的描边宽度，避免效果被裁剪
        /// </summary>
        public double WidenStrokeThickness { get; set; }
    }
}
