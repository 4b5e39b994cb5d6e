using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 组件容器
    /// </summary>
    public interface IUtilitiesContainer
    {
        /// <summary>
        /// 添加组件
        /// </summary>
        /// <param name="utilitiesElement">组件</param>
        void AddUtilities(UIElement utilitiesElement);
        /// <summary>
        /// 移除组件
        /// </summary>
        /// <param name="utilitiesElement"></param>
        void RemoveUtilities(UIElement utilitiesElement);

        /// <summary>
        /// 判断是否包含组件
        /// </summary>
        /// <param name="utilitiesElement"></param>
        /// <returns></returns>
        bool ContainsUtilities(UIElement utilitiesElement);
    }
}
