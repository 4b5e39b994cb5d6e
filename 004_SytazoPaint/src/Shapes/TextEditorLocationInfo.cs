/*
 * Places a shape's text editing area using a width, which shapes set to a fraction of their size,
 * and two margins that start at zero.
 */
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 图形内文本编辑区域的定位信息
    /// </summary>
    public class TextEditorLocationInfo
    {
        public double Width { get; set; }

        public Thickness ContainerMargin { get; set; }

        public Thickness Margin { get; set; }

        public TextEditorLocationInfo()
        {
            ContainerMargin = new Thickness(0);
            Margin = new Thickness(0);
        }
    }
}
