/*
 * Declares four attached properties for number text boxes: two flags for the minus and add
 * buttons, a brush for the focused state, and a units string. None has a change callback, so this
 * class only stores and returns values, and any visible effect depends on templates or code that
 * read them.
 */
using System.Windows;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;

namespace Sytazo.DordaVan.Helper;

public static class NumberTextBoxHelper
{
    /// <summary>
    /// Defaults to true, so the minus button counts as enabled on any element where this was never
    /// set.
    /// </summary>
    public static readonly DependencyProperty MinusButtonEnabledProperty =
        DependencyProperty.RegisterAttached("MinusButtonEnabled", typeof(bool), typeof(NumberTextBoxHelper),
            new PropertyMetadata(true));

    public static bool GetMinusButtonEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(MinusButtonEnabledProperty);
    }

    public static void SetMinusButtonEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(MinusButtonEnabledProperty, value);
    }

    /// <summary>
    /// Also defaults to true and is independent of the minus flag, so turning one off leaves the
    /// other on.
    /// </summary>
    public static readonly DependencyProperty AddButtonEnabledProperty =
        DependencyProperty.RegisterAttached("AddButtonEnabled", typeof(bool), typeof(NumberTextBoxHelper),
            new PropertyMetadata(true));

    public static bool GetAddButtonEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(AddButtonEnabledProperty);
    }

    public static void SetAddButtonEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(AddButtonEnabledProperty, value);
    }

    /// <summary>
    /// Defaults to null, so GetFocusedBrush returns null rather than a fallback brush until one is
    /// set.
    /// </summary>
    public static readonly DependencyProperty FocusedBrushProperty =
        DependencyProperty.RegisterAttached("FocusedBrush", typeof(Brush), typeof(NumberTextBoxHelper),
            new PropertyMetadata(default(Brush)));

    public static void SetFocusedBrush(DependencyObject element, Brush value)
    {
        element.SetValue(FocusedBrushProperty, value);
    }

    public static Brush GetFocusedBrush(DependencyObject element)
    {
        return (Brush)element.GetValue(FocusedBrushProperty);
    }

    /// <summary>
    /// Defaults to null, so GetUnits returns null until units are set.
    /// </summary>
    public static readonly DependencyProperty UnitsProperty =
        DependencyProperty.RegisterAttached("Units", typeof(string), typeof(NumberTextBoxHelper),
            new PropertyMetadata(default(string)));

    public static void SetUnits(DependencyObject element, string value)
    {
        element.SetValue(UnitsProperty, value);
    }

    public static string GetUnits(DependencyObject element)
    {
        return (string)element.GetValue(UnitsProperty);
    }
}
