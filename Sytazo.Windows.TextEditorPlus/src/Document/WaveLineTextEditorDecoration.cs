/*
 * Draws a wavy underline across the given bounds using the foreground brush.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class WaveLineTextEditorDecoration : TextEditorDecoration
    {
        public WaveLineTextEditorDecoration() : base(TextDecorationLocation.Underline)
        {
        }

        /// <summary>
        /// Every size scales with the bounds height h: wave height h, wavelength 2h and pen
        /// thickness h/5, drawn along the vertical middle. For h = 4 that gives wavelength 8 and
        /// thickness 0.8, drawn at Y + 2.
        /// </summary>
        public override Drawing OnBuildDecoration(Rect bounds, Brush foreground)
        {
            // 创建绘制参数
            var waveLine = new WaveLine
            {
                WaveHeight = bounds.Height,
                WaveLength = bounds.Height * 2,
                BorderThickness = bounds.Height / 5
            };
            // 计算下划线的位置
            var top = bounds.Height / 2;
            var firstPoint = new Point(bounds.Left, bounds.Y + top);
            var secondPoint = new Point(bounds.Right, bounds.Y + top);
            // 绘制下划线
            var drawWaveLine = waveLine.DrawWaveLine(firstPoint, secondPoint);
            return new GeometryDrawing(null, new Pen(foreground, waveLine.BorderThickness), drawWaveLine);
        }
    }
}
