using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework.Elements
{
    /// <summary>
    /// 组合元素的提供内部元素的选择操作器。
    /// </summary>
    public interface IGroupInnerSelection
    {
        /// <summary>
        /// 必须实现的方法。
        /// </summary>
        /// <param name="element"> 指定的元素。 </param>
        /// <returns> 选择操作器。 </returns>
        ISelectionOperator GetSelectionOperator(Element element);
    }
}
