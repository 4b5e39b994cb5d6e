using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Framework.Level;

/// <summary>
/// Writes level order to WPF by setting each element's Panel.ZIndex to its position in the sorted
/// list.
/// </summary>
internal class WPFLevelOperator : ILevelOperator
{
    private DispatcherRequiring? _dispatcherRequiring;
    private ILevelStorage? _levelStorage;

    private void ApplyLevel(ILevelElement element, int index)
    {
        // The cast requires every ILevelElement passed here to be a UIElement.
        Panel.SetZIndex((UIElement)element, index);
    }

    public void ApplyLevel(ILevelStorage levelStorage)
    {
        // One DispatcherRequiring is created on first use and reused afterwards. Its callback
        // reads the levelStorage from the most recent call.
        _levelStorage = levelStorage;
        _dispatcherRequiring ??= new(() =>
        {
            // The list is re-read when the callback runs, so it applies the order current at that
            // time. Index 0 gets ZIndex 0, the bottom.
            var levelSortedElements = _levelStorage!.GetLevelSortedElements();
            for (var i = 0; i < levelSortedElements.Count; i++)
            {
                ApplyLevel(levelSortedElements[i], i);
            }
        });

        _dispatcherRequiring.Require();
    }
}
