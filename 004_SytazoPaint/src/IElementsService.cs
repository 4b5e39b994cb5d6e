using System;
using System.Collections.Generic;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素服务。
    /// </summary>
    public interface IElementsService
    {
        /// <summary>
        /// 添加元素。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <exception cref="ArgumentNullException">element 为 null。</exception>
        void AddElement(Element element);

        /// <summary>
        /// 添加元素。
        /// </summary>
        /// <param name="elements">元素集合。</param>
        /// <exception cref="ArgumentNullException">elements 为 null。</exception>
        void AddElements(IEnumerable<Element> elements);

        /// <summary>
        /// 移除指定元素。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <exception cref="ArgumentNullException">element 为 null。</exception>
        /// <exception cref="InvalidOperationException">element 不属于当前幻灯片。</exception>
        void RemoveElement(Element element);

        /// <summary>
        /// 移除指定的所有元素。
        /// </summary>
        /// <param name="elements">指定的元素集，他们不需属于同一页幻灯片。</param>
        void RemoveElements(IEnumerable<Element> elements);

        /// <summary>
        /// 确定元素是否属于当前幻灯片。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <returns>如果该元素属于当前幻灯片，则返回 true，否则返回 false。</returns>
        bool ContainsElement(Element element);

        /// <summary>
        /// 选中指定的元素。
        /// </summary>
        /// <param name="elements">元素集。</param>
        void SelectElements(IEnumerable<Element> elements);

        /// <summary>
        /// 根据 Id 获取元素。
        /// </summary>
        /// <param name="id">元素 Id。</param>
        /// <returns>如果找到对应的元素，则返回该元素，否则返回 null。</returns>
        /// <exception cref="ArgumentNullException">id 为 null。</exception>
        Element GetElementById(string id);

        /// <summary>
        /// 取消所有元素的选中状态。
        /// </summary>
        void Unselect();
    }
}
