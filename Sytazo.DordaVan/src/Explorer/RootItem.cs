/*
 * Plain settable data for one navigation root; its properties raise no change notifications, so
 * changes made after binding do not show.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 导航列表中的一个根项（磁盘、文档库、U 盘……）。
/// </summary>
public class RootItem : IRootItem
{
    public string Name { get; set; }

    public Geometry Icon { get; set; }

    public Geometry DisplayIcon { get; set; }

    public SolidColorBrush NormalBrush { get; set; }

    public SolidColorBrush HighlightBrush { get; set; }

    /// <summary>
    /// 分组；负数是系统分组。
    /// </summary>
    public int GroupId { get; set; }

    public RootType Type { get; set; }

    public ICommand Execute { get; set; }

    /// <summary>
    /// Lists without an item template show Name.
    /// </summary>
    public override string ToString() => Name;
}
