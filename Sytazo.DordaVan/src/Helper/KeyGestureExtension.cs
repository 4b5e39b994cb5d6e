/*
 * Markup extension that returns a new KeyGesture built from the Key and Modifiers set in XAML on
 * each call.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;

namespace Sytazo.DordaVan.Helper;

public class KeyGestureExtension : MarkupExtension
{
    public Key Key { get; set; }

    public ModifierKeys Modifiers { get; set; }

    public override object? ProvideValue(IServiceProvider serviceProvider)
    {
        return new KeyGesture(Key, Modifiers);
    }
}
