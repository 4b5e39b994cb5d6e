/*
 * Sets up a green selection border that starts hidden, for another method to size, place and show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 选中单元格的外框；大小、边框粗细与位置由 <see cref="TableElement.ShowFocusRectangle" /> 设置。
    /// </summary>
    public class SelectedRectangle : Border
    {
        public SelectedRectangle()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            BorderBrush = new SolidColorBrush(Color.FromRgb(0x65, 0xad, 0x57));
            // Clicks pass through the outline to the cells under it.
            IsHitTestVisible = false;
            Visibility = Visibility.Hidden;
        }
    }
}
