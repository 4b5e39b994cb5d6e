/*
 * Searches the tree around a DependencyObject for the first element of a given type. The upward
 * search starts with the element itself and climbs parent by parent. The downward search goes
 * breadth-first through visual children and never tests the element itself.
 */
namespace Sytazo.Windows.Trees;

/// <summary>
/// 在可视树中查找元素的扩展方法。
/// </summary>
public static class VisualTreeExtensions
{
    /// <summary>
    /// 从元素自身开始向上查找第一个 <typeparamref name="T" /> 类型的元素；找不到返回 null。
    /// </summary>
    public static T? FindVisualAncestor<T>(this DependencyObject element) where T : DependencyObject
    {
        // Visual and Visual3D nodes step to their visual parent, and any other node steps to its
        // logical parent instead, so the walk can still climb from a content element; the loop
        // ends when a parent is null.
        for (var current = element; current is not null; current = current is Visual or System.Windows.Media.Media3D.Visual3D
                 ? VisualTreeHelper.GetParent(current)
                 : LogicalTreeHelper.GetParent(current))
        {
            if (current is T found)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// 按广度优先向下查找第一个 <typeparamref name="T" /> 类型的子孙元素（不含自身）；找不到返回 null。
    /// </summary>
    public static T? FindVisualDescendant<T>(this DependencyObject element) where T : DependencyObject
    {
        // Using a queue tests every child at one depth before any grandchild, so the match closest
        // to the element by depth wins; the start element is enqueued only so that its children
        // are visited.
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
                    return found;
                }

                pending.Enqueue(child);
            }
        }

        return null;
    }
}
