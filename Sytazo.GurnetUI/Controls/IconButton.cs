using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// A button that shows an icon: the outline of <see cref="Icon"/>, drawn in the button's foreground.
/// </summary>
public class IconButton : Button
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(Geometry), typeof(IconButton), new PropertyMetadata(null, OnIconChanged));

    public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(
        nameof(IconSize), typeof(double), typeof(IconButton), new PropertyMetadata(12.0));

    /// <summary>
    /// The icon's outline. Setting it replaces the button's content with the drawn icon.
    /// </summary>
    public Geometry? Icon
    {
        get => (Geometry?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// The width and height the icon is drawn at.
    /// </summary>
    public double IconSize
    {
        get => (double)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var button = (IconButton)d;
        if (e.NewValue is not Geometry icon)
        {
            button.ClearValue(ContentProperty);
            return;
        }

        var path = new Path { Data = icon, Stretch = Stretch.Uniform, StrokeThickness = 1.5 };
        path.SetBinding(Shape.StrokeProperty, new Binding(nameof(Foreground)) { Source = button });
        path.SetBinding(WidthProperty, new Binding(nameof(IconSize)) { Source = button });
        path.SetBinding(HeightProperty, new Binding(nameof(IconSize)) { Source = button });
        button.Content = path;
    }
}
