/*
 * Markup extension that turns a title, text and key gesture into an EasiToolTip attached to the
 * target element. Title and text can be given directly or looked up from localized keys built from
 * a lang key.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Sytazo.DordaVan.Controls;
using Sytazo.Windows.Localization;

namespace Sytazo.DordaVan.Helper;

public class ToolTipExtension : MarkupExtension
{
    [ConstructorArgument("langKey")] public string LangKey { get; set; }

    [ConstructorArgument("title")] public string Title { get; set; }

    public string Text { get; set; }

    [TypeConverter(typeof(KeyGestureConverter))]
    public KeyGesture Gesture { get; set; }

    public ToolTipExtension()
    {
    }

    public ToolTipExtension(string langKey)
    {
        Title = Lang.Get($"Lang.ToolTip.{langKey}.Title");
        Text = Lang.Get($"Lang.ToolTip.{langKey}.Text");
    }

    public override object? ProvideValue(IServiceProvider serviceProvider)
    {
        if (serviceProvider.GetService(typeof(IProvideValueTarget)) is not IProvideValueTarget service)
            return null;
        // When the target is a shared template property rather than an element, returning the
        // extension itself defers it until it is applied to a real element.
        if (service.TargetObject.ToString().EndsWith("SharedDp"))
            return this;
        if (service.TargetObject is not FrameworkElement tool)
            return this;
        if (LangKey != null)
        {
            // Only null values are filled, so an explicit Title or Text wins; LangKey Save looks
            // up Lang.ToolTip.Save.Title and Lang.ToolTip.Save.Text.
            Title ??= Lang.Get($"Lang.ToolTip.{LangKey}.Title");
            Text ??= Lang.Get($"Lang.ToolTip.{LangKey}.Text");
        }
        return new EasiToolTip
        {
            Title = Title,
            Text = Text,
            Gesture = Gesture,
            AttachedElement = tool
        };
    }
}
