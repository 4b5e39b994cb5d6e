namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// 选择框生成器。
    /// </summary>
    /// <remarks>2017/02/07新增，作为<see cref="ISelectionBoxGenerator"/>接口的升级，
    /// 在原接口基础上增加了选择框的显示、隐藏功能</remarks>
    public interface ISelectionBoxGenerator2
    {
        /// <summary>
        /// 根据选中的元素生成选择框，生成的选择框不直接显示出来。
        /// </summary>
        /// <param name="element">选中元素</param>
        /// <returns>该选择框生成器所管理的选择框实例</returns>
        ISelectionBox GenerateSelectionBox(Element element);

        /// <summary>
        /// 显示指定元素的选择框，如果该元素的选择框还没生成，则生成并显示它。
        /// </summary>
        /// <param name="element">指定的元素。</param>
        void ShowSelectionBox(Element element);
        /// <summary>
        /// 隐藏选择框，但不销毁该选择。
        /// </summary>
        /// <param name="element">指定的元素</param>
        void HideSelectionBox(Element element);
    }
}
