/*
 * Turns a TreeViewItem into a left margin proportional to its nesting depth, so that tree rows can
 * be indented through a binding. The depth comes from walking up the visual tree to each enclosing
 * TreeViewItem until the TreeView is reached.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sytazo.DordaVan.Converters
{
    public class TreeViewMarginConverter : IValueConverter
    {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a TreeViewItem, including null, gets a zero margin.
            if (value is not TreeViewItem item)
                return new Thickness(0);

            // For example, with Length 16 and an item nested two levels deep, the left margin is
            // 32.
            return new Thickness(this.Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem? parent;
            // The body returns on its first pass, so this loop acts as an if, and depth is found
            // by recursing through the parents.
            while ((parent = GetParent(item)) != null)
                return GetDepth(parent) + 1;
            return 0;
        }

        static TreeViewItem? GetParent(TreeViewItem? item)
        {
            DependencyObject? parent = item == null ? null : System.Windows.Media.VisualTreeHelper.GetParent(item);
            // This skips visuals that are not items; stopping at the TreeView returns null, which
            // gives top-level items a depth of 0.
            while (parent != null && !(parent is TreeViewItem) && !(parent is TreeView))
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            return parent as TreeViewItem;
        }
    }

}
