/*
 * Walks up the visual tree from a child element to the nearest element of type T, giving up at the
 * items control or the tree root.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.DordaVan.Controls;

internal static class ItemsControlExtensions
{
    internal static T? GetContainerFromChildElement<T>(this ItemsControl itemsControl, UIElement? child) where T : UIElement
    {
        // Returns null for a null or empty control, or a null child.
        if (itemsControl == null || itemsControl.Items.Count <= 0 || child == null) return null;
        if (child is T container) return container;

        UIElement? uiElement;
        do
        {
            uiElement = VisualTreeHelper.GetParent(child) as UIElement;
            if (uiElement is T ancestor) return ancestor;
            child = uiElement;
        } while (uiElement != null && uiElement != itemsControl);

        return null;
    }
}
