using System.Collections.Generic;
using Sytazo.Paint.Framework.Level;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素容器。即含（一）元素集合的元素。
    /// </summary>
    /// <remarks>
    /// 它具有特殊的功能。
    /// </remarks>
    public interface IElementContainer
    {
        /// <summary>
        /// Returns the container's children as ILevelElement items.
        /// </summary>
        IList<ILevelElement> GetLevelElementList();
    }
}
