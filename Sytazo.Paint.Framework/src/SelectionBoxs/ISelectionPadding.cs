using System.Windows;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// 提供选择框的额外尺寸，在选择框进行计算的时候用以扩展的。
    /// </summary>
    public interface ISelectionPadding
    {
        /// <summary>
        /// 获取选择框上下左右的扩展出来的尺寸。
        /// </summary>
        Thickness GetSelectionPadding();
    }
}
