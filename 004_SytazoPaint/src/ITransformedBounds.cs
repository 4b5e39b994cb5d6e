using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 受到变化的范围接口，变换可能对该范围有影响
    /// </summary>
    public interface ITransformedBounds
    {
        /// <summary>
        /// 获取受到变换影响的范围
        /// </summary>
        Rect TransformedBounds { get; }
    }
}
