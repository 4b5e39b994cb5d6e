using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 层级管理
    /// </summary>
    /// <remarks>
    /// 每个层级对象维护一个层级并不是必须的，也不是每个管理器对象都必须实现ILevelOperator，总之，IElementContainer中，
    /// 不需要实现的操作，为空即可。
    /// </remarks>
    public interface ILevelManager : IComparer<ILevelElement>
    {
        /// <summary>
        /// 将一个元素升了一个层级
        /// </summary>
        /// <param name="moveElement">要改变的元素</param>
        /// <param name="targetElement">目标元素</param>
        /// <returns>层级改变结果</returns>
        /// <remarks>
        /// 改变图层位置，如果存在多个图层，只会和相邻的图层进行交换，并创建一个操作状态来保存这次改动，
        /// 如果不相邻（TopElement或BottomElement），目标图层将直接放到Top和Bottom上。
        /// </remarks>
        LevelMoveResultCollection MoveUp(ILevelElement moveElement, ILevelElement targetElement);

        /// <summary>
        /// 将一个元素降了一个层级
        /// </summary>
        /// <param name="moveElement">要改变的元素</param>
        /// <param name="targetElement">目标元素</param>
        /// <returns>层级改变结果</returns>
        LevelMoveResultCollection MoveDown(ILevelElement moveElement, ILevelElement targetElement);

        /// <summary>
        /// 将多个元素每个元素都升一个层级
        /// </summary>
        /// <param name="elementList">要改变的元素列表</param>
        /// <returns>层级改变结果</returns>
        LevelMoveResultCollection MoveUp(params ILevelElement[] elementList);

        /// <summary>
        /// 将多个元素每个元素都降一个层级
        /// </summary>
        /// <param name="elementList">要改变的元素列表</param>
        /// <returns>层级改变结果</returns>
        LevelMoveResultCollection MoveDown(params ILevelElement[] elementList);

        /// <summary>
        /// 将多个元素直接升到最高
        /// </summary>
        /// <param name="elementList">要改变的元素列表</param>
        /// <returns>层级改变结果</returns>
        LevelMoveResultCollection MoveToTop(params ILevelElement[] elementList);

        /// <summary>
        /// 将多个元素直接降到最低
        /// </summary>
        /// <param name="elementList">要改变的元素列表</param>
        /// <returns>层级改变结果</returns>
        LevelMoveResultCollection MoveToBottom(params ILevelElement[] elementList);

        /// <summary>
        /// Swaps the stacking levels of the two elements and returns the resulting moves. Unlike
        /// MoveUp and MoveDown, the elements need not be adjacent, since only their two positions
        /// change. The result collection describes the level changes made, so callers can record or
        /// undo them. Both elements are expected to belong to this manager; the comparer ordering
        /// from IComparer defines which element is above the other before and after the swap.
        /// </summary>
        LevelMoveResultCollection ExchangeLevel(ILevelElement sourceElement, ILevelElement targetElement);

        /// <summary>
        /// 获取当前元素的上一个层级元素
        /// </summary>
        /// <param name="targetElement">当前图层</param>
        /// <returns>上一个层级元素</returns>
        [CanBeNull]
        ILevelElement GetUpLevelElement(ILevelElement targetElement);

        /// <summary>
        /// 获取当前元素的下一个层级元素
        /// </summary>
        /// <param name="targetElement">当前图层</param>
        /// <returns>下一个层级元素</returns>
        [CanBeNull]
        ILevelElement GetDownLevelElement(ILevelElement targetElement);

        /// <summary>
        /// 获取按层级排序后的指定元素
        /// </summary>
        /// <param name="elements">要排序的元素</param>
        /// <returns>排序后的元素列表</returns>
        List<ILevelElement> GetLevelSortedElements(IEnumerable<ILevelElement> elements);

        /// <summary>
        /// 获取按层级排序后的全部元素
        /// </summary>
        /// <returns>排序后的元素列表</returns>
        List<ILevelElement> GetLevelSortedElements();
    }
}
