/*
 * Holds a settable bounding rectangle and a rotation angle.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public interface ISlideLayeredOperator
    {
        /// <summary>
        /// 选择的区域也与被选中的图形有关
        /// </summary>
        Rect Bounds { set; get; }
        double Rotation { set; get; }
    }
}
