using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示元素背景色是否可改变。
    /// </summary>
    public interface IBackgroundColorChangable
    {
        /// <summary>
        /// 元素背景色是否可改变。
        /// </summary>
        bool CanChangeBackgroundColor { get; }
    }
}
