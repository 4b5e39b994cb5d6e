/*
 * Control holding a tooltip's title, text and key gesture, which fills in a missing gesture on
 * first load. It takes the command of the attached element when that is a Button, else of a Button
 * among its logical ancestors, and looks for a window key binding on that command. Failing that,
 * it looks for a key binding on the command that a window DelegatedCommandBinding pairs with it.
 * With no match the gesture stays null.
 */
using Sytazo.Windows;
using Sytazo.Windows.Input;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytazo.DordaVan.Controls;

public class EasiToolTip : Control
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
        typeof(string), typeof(EasiToolTip), new PropertyMetadata(null));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
        typeof(EasiToolTip), new PropertyMetadata(null));

    public static readonly DependencyProperty GestureProperty = DependencyProperty.Register("Gesture",
        typeof(KeyGesture), typeof(EasiToolTip), new PropertyMetadata(null));

    public static readonly DependencyProperty AttachedElementProperty = DependencyProperty.Register(
        "AttachedElement", typeof(FrameworkElement), typeof(EasiToolTip), new PropertyMetadata(null));

    static EasiToolTip()
    {
        // Makes the control take its template from the theme style keyed by its own type.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(EasiToolTip),
            new FrameworkPropertyMetadata(typeof(EasiToolTip)));
    }

    public string? Title
    {
        get => (string?)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string? Text
    {
        get => (string?)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public KeyGesture? Gesture
    {
        get => (KeyGesture?)GetValue(GestureProperty);
        set => SetValue(GestureProperty, value);
    }

    public FrameworkElement? AttachedElement
    {
        get => (FrameworkElement?)GetValue(AttachedElementProperty);
        set => SetValue(AttachedElementProperty, value);
    }

    public EasiToolTip()
    {
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribes at once so the lookup runs only on the first load.
        Loaded -= OnLoaded;
        // A gesture already set by the caller is kept as is.
        if (Gesture != null) return;

        var window = Window.GetWindow(this);
        if (window == null) return;

        var control = AttachedElement as Button ?? this.LogicalAncestor<Button>();
        if (control?.Command == null) return;

        // Only the first key binding found for the command is used.
        if (window.InputBindings.OfType<KeyBinding>().FirstOrDefault(x =>
                x.Command == control.Command)?.Gesture is KeyGesture gesture)
        {
            Gesture = gesture;
            return;
        }

        // Fallback for a button bound to a DelegatedCommand: take the command its window binding
        // pairs it with.
        var command = window.CommandBindings.OfType<DelegatedCommandBinding>()
            .FirstOrDefault(x => x.DelegatedCommand == control.Command)
            ?.Command;

        if (command == null) return;

        if (window.InputBindings.OfType<KeyBinding>().FirstOrDefault(x => x.Command == command)
                ?.Gesture is KeyGesture gesture2) Gesture = gesture2;
    }
}
