/*
 * Supplies customized bounds as a SlideRect relative to a given input element.
 */
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示元素的边界可被修改。
    /// </summary>
    public interface ICustomBoundsElement
    {
        SlideRect GetCustomizedBounds(System.Windows.IInputElement relativeTo);
    }
}
