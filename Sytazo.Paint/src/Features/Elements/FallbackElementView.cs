/*
 * Declares the WPF control that draws the fallback placeholder. It exposes a tooltip message, a
 * tooltip visibility flag and an image source as dependency properties, so that its template can
 * bind to them. Its look comes from a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements
{
    public class FallbackElementView : Control
    {
        public static readonly DependencyProperty ToolTipMessageProperty = DependencyProperty.Register(
            "ToolTipMessage", typeof(string), typeof(FallbackElementView), new PropertyMetadata(default(string)));

        public string ToolTipMessage
        {
            get => (string)GetValue(ToolTipMessageProperty);
            set => SetValue(ToolTipMessageProperty, value);
        }

        public static readonly DependencyProperty IsToolTipVisibleProperty = DependencyProperty.Register(
            "IsToolTipVisible", typeof(bool), typeof(FallbackElementView), new PropertyMetadata(default(bool)));

        public bool IsToolTipVisible
        {
            get => (bool)GetValue(IsToolTipVisibleProperty);
            set => SetValue(IsToolTipVisibleProperty, value);
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(ImageSource), typeof(FallbackElementView), new PropertyMetadata(default(ImageSource)));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        static FallbackElementView()
        {
            // Makes WPF look for a default style keyed to this type instead of the key inherited
            // from Control. Without it, the control would not pick up its own template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FallbackElementView),
                new FrameworkPropertyMetadata(typeof(FallbackElementView)));
        }
    }
}
