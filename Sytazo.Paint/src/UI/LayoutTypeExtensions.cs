/*
 * Maps each LayoutType value to a new panel and maps a panel back to a LayoutType. Default becomes
 * an ElementViewbox wrapping a UIContainerCoreCanvas, and Grid and StackPanel become the matching
 * WPF panels. The reverse lookup goes by the runtime type's simple name and falls back to Default
 * for any name it does not know.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework.Controls;

namespace Sytazo.Paint.UI
{
    public static class LayoutTypeExtensions
    {
        /// <summary>
        /// 获取 <see cref="LayoutType"/> 关联的面板实例。
        /// </summary>
        internal static FrameworkElement ToPanel(this LayoutType layoutType) => layoutType switch
        {
            LayoutType.Default => PanelFactory(),
            LayoutType.Grid => new Grid(),
            LayoutType.StackPanel => new StackPanel(),
            _ => new Grid()
        };

        /// <summary>
        /// 获取包含 <see cref="FrameworkElement"/> 实例的关联的 <see cref="LayoutType"/>。
        /// </summary>
        internal static LayoutType ToLayoutType(this FrameworkElement panel) => panel.GetType().Name switch
        {
            "ElementViewbox" => LayoutType.Default,
            "Grid" => LayoutType.Grid,
            "StackPanel" => LayoutType.StackPanel,
            _ => LayoutType.Default
        };

        /// <summary>
        /// Builds the Default layout. The viewbox is the outer element, but the canvas inside it is
        /// what holds the children, so callers must unwrap Child to reach them.
        /// </summary>
        private static FrameworkElement PanelFactory()
        {
            var viewbox = new ElementViewbox
            {
                Child = new UIContainerCoreCanvas()
            };

            return viewbox;
        }
    }
}
