/*
 * Extends IElement with an activation flag that can be read and written.
 */
using Sytazo.Windows.Storage;

namespace Sytazo.Paint
{
    public interface IActiveElement : IElement
    {
        /// <summary>
        /// 获取或设置元素的激活状态。
        /// </summary>
        bool IsActive { get; set; }
    }
}
