/*
 * Chooses a DataTemplate for each FilterItem by its Position, from the three templates assigned to
 * its properties. FilterHeaderViewModel sets those positions as items are added.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 用于根据过滤器的位置决定模板的选择器。
/// </summary>
internal class FilterItemSelector : DataTemplateSelector
{
    /// <summary>
    /// 第一个过滤条件的模板。
    /// </summary>
    public DataTemplate FirstFilterTemplate { get; set; }

    /// <summary>
    /// 中间过滤滤条件的模板。
    /// </summary>
    public DataTemplate MiddleFilterTemplate { get; set; }

    /// <summary>
    /// 最后一个过滤条件的模板。
    /// </summary>
    public DataTemplate LastFilterTemplate { get; set; }

    /// <inheritdoc cref="DataTemplateSelector.SelectTemplate(object,System.Windows.DependencyObject)"/>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The item must be a FilterItem, or the cast throws InvalidCastException.
        switch (((FilterItem)item).Position)
        {
            case FilterItemPosition.First:
                return FirstFilterTemplate;
            case FilterItemPosition.Middle:
                return MiddleFilterTemplate;
            case FilterItemPosition.Last:
                return LastFilterTemplate;
        }

        // A Position outside the three cases falls back to the base selector, which returns null.
        return base.SelectTemplate(item, container);
    }
}
