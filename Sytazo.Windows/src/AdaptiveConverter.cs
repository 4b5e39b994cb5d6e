/*
 * Gives each bound element its own copy of trigger data: AdaptiveTrigger installs this converter
 * on its Target binding, and Convert attaches a fresh AdaptiveUI cloned from the shared Adaptive.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.Windows;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
internal class AdaptiveConverter : DependencyObject, IValueConverter
{
    /// <summary>
    /// Assigned by AdaptiveTrigger; must be non-null before Convert runs, since the copy
    /// dereferences it.
    /// </summary>
    internal AdaptiveUI? Adaptive { get; set; }

    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The cast throws InvalidCastException unless the bound value is a DependencyObject; the
        // value passes through unchanged.
        AdaptiveUI.SetAdaptive((DependencyObject) value, CreateResourceCopy());

        return value;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)

    {
        throw new NotSupportedException();
    }
    

    /// <summary>
    /// 避免依赖属性混乱，创建新的对象和源数据达成一致，移除后续对源数据的修改
    /// </summary>
    private AdaptiveUI? CreateResourceCopy()
    {
        var result = new AdaptiveUI();
        
        foreach (var adaptiveCondition in Adaptive!.Triggers)
        {
            // Only conditions and their lists are new; setters and actions are shared with the
            // source, so editing one still affects every copy.
            var condition = new AdaptiveCondition();
            
            foreach (var setter in adaptiveCondition.Setters)
            {
                condition.Setters.Add(setter);
            }
            condition.MinWindowWidth = adaptiveCondition.MinWindowWidth;
            condition.MinWindowHeight = adaptiveCondition.MinWindowHeight;
            condition.MinWindowSize = adaptiveCondition.MinWindowSize;

            foreach (var enterAction in adaptiveCondition.EnterActions)
            {
                condition.EnterActions.Add(enterAction);
            }
            foreach (var exitAction in adaptiveCondition.ExitActions)
            {
                condition.ExitActions.Add(exitAction);
            }
            result.Triggers.Add(condition);
        }

        return result;
    }
}
