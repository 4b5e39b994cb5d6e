/*
 * Lets a button react to a stylus tap by updating its checked state, raising Click and running its
 * Command when the stylus lifts. Setting IsEnabled to true on a ButtonBase stores one instance per
 * button in a private attached property and subscribes its handlers. Setting it to false clears
 * that property and unsubscribes them. Stylus down arms a press, and stylus up acts only if no
 * mouse press came in between.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Sytazo.DordaVan.Helper;

public class ButtonTouchSupport
{
    /// <summary>
    /// The default is false, so the first true value runs the callback. The callback casts the
    /// target to ButtonBase, so only buttons are supported.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
        "IsEnabled", typeof(bool), typeof(ButtonTouchSupport), new PropertyMetadata(false, OnIsEnabledChanged));

    /// <summary>
    /// Holds the per-button instance, so that enabling again reuses it and disabling can find it to
    /// unsubscribe.
    /// </summary>
    private static readonly DependencyProperty ButtonTouchSupportProperty =
        DependencyProperty.RegisterAttached("ButtonTouchSupport", typeof(ButtonTouchSupport),
            typeof(ButtonTouchSupport), new PropertyMetadata());

    public static bool GetIsEnabled(UIElement element)
    {
        return (bool)element.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(UIElement element, bool value)
    {
        element.SetValue(IsEnabledProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var button = (ButtonBase)d;
        if ((bool)e.NewValue)
        {
            var support = (ButtonTouchSupport)button.GetValue(ButtonTouchSupportProperty);
            if (support == null)
            {
                support = new ButtonTouchSupport();
                button.SetValue(ButtonTouchSupportProperty, support);
            }

            support.OnAttached(button);
        }
        else
        {
            var support = (ButtonTouchSupport)button.GetValue(ButtonTouchSupportProperty);
            if (support != null)
            {
                button.ClearValue(ButtonTouchSupportProperty);
                support.OnDetaching();
            }
        }
    }

    private ButtonBase AssosicatedButton { get; set; }

    private bool _isPressing = false;

    private void OnAttached(ButtonBase button)
    {
        AssosicatedButton = button;
        button.StylusDown += OnStylusDown;
        button.StylusUp += OnStylusUp;
        button.PreviewMouseDown += OnPreviewMouseDown;
    }

    private void OnDetaching()
    {
        var button = AssosicatedButton;
        button.StylusDown -= OnStylusDown;
        button.StylusUp -= OnStylusUp;
        button.PreviewMouseDown -= OnPreviewMouseDown;
    }

    private bool _isMouseHandled = false;

    private void OnStylusDown(object sender, StylusDownEventArgs e)
    {
        // Resetting the flag here keeps a mouse press from an earlier gesture from blocking this
        // tap.
        _isPressing = true;
        _isMouseHandled = false;
    }

    private void OnStylusUp(object sender, StylusEventArgs e)
    {
        // When a mouse press followed the stylus down, the button's own mouse handling is left to
        // act, so Click is not raised a second time.
        if (_isPressing && !_isMouseHandled)
        {
            _isPressing = false;
            HandleUp();
        }
    }

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        _isMouseHandled = true;
    }

    private void HandleUp()
    {
        // RadioButton is tested first because it derives from ToggleButton, so a tap only ever
        // checks it. For other toggles, "!= true" maps false or null to true and true to false.
        if (AssosicatedButton is RadioButton)
        {
            ((RadioButton)AssosicatedButton).IsChecked = true;
        }
        else if (AssosicatedButton is ToggleButton)
        {
            ((ToggleButton)AssosicatedButton).IsChecked = ((ToggleButton)AssosicatedButton).IsChecked != true;
        }

        // Raising ClickEvent does not run Command, so the command is executed separately, with
        // the button's CommandParameter.
        AssosicatedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        AssosicatedButton.Command?.Execute(AssosicatedButton.CommandParameter);
    }
}
