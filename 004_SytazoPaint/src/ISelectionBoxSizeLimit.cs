using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 选择框大小限制接口。
    /// </summary>
    public interface ISelectionBoxSizeLimit
    {
        /// <summary>
        /// 缩放变形操作的最小大小。
        /// </summary>
        Size MinSize { get; }
    }
}
