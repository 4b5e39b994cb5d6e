using System.Collections.Generic;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Element operations on the current board. Add and remove each have a single and a collection
    /// form, and Unselect clears the selection state.
    /// </summary>
    public interface IElementsService
    {
        /// <summary>
        /// 将单个元素添加到当前白板
        /// </summary>
        /// <param name="element"></param>
        void AddElement(Element element);

        /// <summary>
        /// 将元素添加到当前白板
        /// </summary>
        /// <param name="elements"></param>
        void AddElements(IEnumerable<Element> elements);

        /// <summary>
        /// 从白板中移除元素
        /// </summary>
        /// <param name="element"></param>
        void RemoveElement(Element element);

        /// <summary>
        /// 从当前白板中移除元素
        /// </summary>
        /// <param name="elements"></param>
        void RemoveElements(IEnumerable<Element> elements);

        /// <summary>
        /// 白板元素中是否包含有元素
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        bool ContainsElement(Element element);

        /// <summary>
        /// 将元素集合设置为选中项
        /// </summary>
        /// <param name="elements"></param>
        void SelectElements(IEnumerable<Element> elements);

        /// <summary>
        /// 取消白板元素选中的内部状态
        /// </summary>
        void Unselect();

        /// <summary>
        /// Looks an element up by id, alongside ContainsElement's lookup by instance.
        /// </summary>
        Element GetElementById(string id);
    }
}
