using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 主颜色接口
    /// </summary>
    public interface IForegroundColor
    {
        /// <summary>
        /// 获取或设置主颜色
        /// </summary>
        Color ForegroundColor { get; set; }
    }
}
