using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// FilterControl.xaml 的交互逻辑
/// </summary>
public partial class FilterControl
{
    /// <summary>
    /// 初始化一个 <see cref="FilterControl"/> 的新实例。
    /// </summary>
    public FilterControl()
    {
        // This only loads the XAML that holds MainContainer. The class adds no behaviour.
        InitializeComponent();
    }
}
