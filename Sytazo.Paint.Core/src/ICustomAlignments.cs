/*
 * Lets an element supply its own alignment marks, measured relative to a FrameworkElement for the
 * slide.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public interface ICustomAlignments
    {
        /// <summary>
        /// 获取伸缩、拖动过程中的伸缩进行显示的对齐标示
        /// </summary>
        ElementAlignments GetCustomizedAlignments(FrameworkElement relativeToSlide);
    }
}
