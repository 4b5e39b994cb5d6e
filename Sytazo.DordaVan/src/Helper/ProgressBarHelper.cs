/*
 * Declares two attached properties, a percentage text and an indicator brush, which can be set on
 * any DependencyObject and read back through the paired static accessors. Both default to null and
 * have no change callback, so setting them only stores the value for whatever reads it.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.DordaVan.Helper;

public static class ProgressBarHelper

{
    #region Progress Percentage

    public static readonly DependencyProperty ProgressPercentageProperty = DependencyProperty.RegisterAttached(
        name: "ProgressPercentage",
        propertyType: typeof(string),
        ownerType: typeof(ProgressBarHelper),
        defaultMetadata: new PropertyMetadata(null)
    );

    public static void SetProgressPercentage(DependencyObject element, string value)
    {
        element.SetValue(ProgressPercentageProperty, value);
    }

    public static string GetProgressPercentage(DependencyObject element)
    {
        // The property is registered as string, so SetValue rejects other types and this cast only
        // ever meets a string or the null default.
        return (string) element.GetValue(ProgressPercentageProperty);
    }

    #endregion

    #region Indicator Background

    public static readonly DependencyProperty IndicatorBackgroundProperty = DependencyProperty.RegisterAttached(
        name: "IndicatorBackground",
        propertyType: typeof(Brush),
        ownerType: typeof(ProgressBarHelper),
        defaultMetadata: new PropertyMetadata(null)
    );

    public static void SetIndicatorBackground(DependencyObject element, Brush value)
    {
        element.SetValue(IndicatorBackgroundProperty, value);
    }

    public static Brush GetIndicatorBackground(DependencyObject element)
    {
        return (Brush) element.GetValue(IndicatorBackgroundProperty);
    }

    #endregion
}
