using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Trees;

namespace Sytazo.DordaVan;

/// <summary>
/// Looks for elements below an element in the visual tree (the element itself left out).
/// </summary>
public static class VisualTreeHelperEx
{
    /// <summary>
    /// The nearest descendant of type <typeparamref name="T"/> (breadth first), or null.
    /// </summary>
    public static T? FindDescendantByType<T>(DependencyObject element) where T : DependencyObject
        => element.FindVisualDescendant<T>();

    /// <summary>
    /// Every descendant of type <typeparamref name="T"/>, breadth first.
    /// </summary>
    public static IEnumerable<T> VisualDescendants<T>(this DependencyObject element) where T : DependencyObject
    {
        var pending = new Queue<DependencyObject>();
        pending.Enqueue(element);
        while (pending.Count > 0)
        {
            var current = pending.Dequeue();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
            {
                var child = VisualTreeHelper.GetChild(current, i);
                if (child is T found)
                {
                    yield return found;
                }

                pending.Enqueue(child);
            }
        }
    }
}
