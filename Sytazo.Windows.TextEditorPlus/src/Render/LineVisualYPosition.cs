using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Layout;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// LineVisual 的 Y 坐标参考点
    /// </summary>
    public enum LineVisualYPosition
    {
        /// <summary>
        /// 行顶，左上角 Y
        /// </summary>
        LineTop,
        /// <summary>
        /// 行底
        /// </summary>
        LineBottom,
        /// <summary>
        /// 行的中间
        /// </summary>
        LineMiddle
    }
}
