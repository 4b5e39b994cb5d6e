/*
 * Exposes three shared, preconfigured VisibilityConverter instances for bindings; each maps the
 * empty string to one Visibility setting and sets a different DefaultVisibility.
 */
using Sytazo.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Converters
{
    public static class StringToVisibilityConverter
    {
        public static IValueConverter HiddenWhenEmpty { get; private set; } = new VisibilityConverter()
        {
            Hidden = "",
            DefaultVisibility = Visibility.Visible
        };

        public static IValueConverter CollapsedWhenEmpty { get; private set; } = new VisibilityConverter()
        {
            Collapsed = "",
            DefaultVisibility = Visibility.Visible
        };

        /// <summary>
        /// This is the reverse of the other two: the empty string is set as Visible and the default
        /// is Collapsed.
        /// </summary>
        public static IValueConverter VisibileWhenEmpty { get; private set; } = new VisibilityConverter()
        {
            Visible = "",
            DefaultVisibility = Visibility.Collapsed
        };
    }

}
