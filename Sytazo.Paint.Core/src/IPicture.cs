/*
 * Describes a picture element that reports its bitmap width, height, brightness and contrast as
 * doubles. SetLayout takes a Rect, and two further methods accept brightness and contrast as int
 * values.
 */
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示图片元素，图片可进行平移、旋转与放缩等操作。
    /// </summary>
    public interface IPicture : IElement
    {
        void SetLayout(Rect bounds);
        double BitmapWidth{get;}
        double BitmapHeight {get;}
        double BitmapBright{get;}
        void BitmapBrightEvent(int value);
        double BitmapContrast {get;}
        void BitmapContrastEvent(int iBitmapContrast);
    }
}
