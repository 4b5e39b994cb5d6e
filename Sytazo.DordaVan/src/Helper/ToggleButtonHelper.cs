/*
 * Makes toggle buttons that share a group name act as a one-checked group across their whole
 * window: checking one unchecks every other ToggleButton there with the same name. Setting the
 * attached Group property wires the Checked handler that does this.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sytazo.DordaVan.Helper;

public static class ToggleButtonHelper
{
    public static readonly DependencyProperty GroupProperty =
        DependencyProperty.RegisterAttached("Group", typeof(string), typeof(ToggleButtonHelper),
            new PropertyMetadata(null, OnGroupChanged));

    public static string GetGroup(DependencyObject obj)
    {
        return (string)obj.GetValue(GroupProperty);
    }

    public static void SetGroup(DependencyObject obj, string value)
    {
        obj.SetValue(GroupProperty, value);
    }

    private static void OnGroupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        // The handler reads the group name when the button is checked, so it compares against the
        // current value.
        var toggleGroup = GetGroup(obj);
        if (obj is not ToggleButton toggleButton)
            return;
        // Detaching first keeps at most one subscription per button however often the group
        // changes, and a null group leaves the button unsubscribed.
        toggleButton.Checked -= OnToggleButtonChecked;
        if (toggleGroup != null)
            toggleButton.Checked += OnToggleButtonChecked;
    }

    private static void OnToggleButtonChecked(object s, RoutedEventArgs ea)
    {
        var toggleButton = (ToggleButton)s;
        var toggleGroup = GetGroup(toggleButton);
        // Example: A, B and C are in group x; checking B unchecks A and C but not B itself. The
        // list is built before any IsChecked is changed.
        foreach (var o in Window.GetWindow(toggleButton).VisualDescendants<ToggleButton>()
                     .Where(child => GetGroup(child) == toggleGroup && child.Equals(toggleButton) is false).ToList())
            o.IsChecked = false;
    }
}
