/*
 * A Grid whose one method works out how far to shift a table that grew larger than its dragged
 * size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格的根面板：单元格、边框、排序按钮、选框与装饰层叠放其中，各自以 Margin 定位。
    /// </summary>
    public class LazyLayoutPanel : Grid
    {
        /// <summary>
        /// 变换结束后表格按内容重排，可能比拖出的尺寸大（单元格不能更小）。
        /// 返回位置的偏移，使多出的部分平分到两侧，表格中心仍在拖出的位置。
        /// </summary>
        /// <param name="originSize">拖出的尺寸</param>
        /// <param name="newSize">重排后的尺寸</param>
        public Vector GetLocationOffsetIfElementCannotBeTooSmall(Size originSize, Size newSize)
        {
            // Each axis moves back by half of the growth. For example, dragged width 100 and
            // laid-out width 120 give (100 - 120) / 2 = -10; no growth gives 0.
            var x = newSize.Width > originSize.Width ? (originSize.Width - newSize.Width) / 2 : 0;
            var y = newSize.Height > originSize.Height ? (originSize.Height - newSize.Height) / 2 : 0;
            return new Vector(x, y);
        }
    }
}
