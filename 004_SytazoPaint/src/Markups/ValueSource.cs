/*
 * DependencyObject with two untyped dependency properties, Source and Value, both defaulting to
 * null. Either one can be a binding target, as in a resource referenced with {Binding Value,
 * Source=...}.
 */
using System.Windows;

namespace Sytazo.Paint.Markups
{
    public class ValueSource : DependencyObject
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(object), typeof(ValueSource), new PropertyMetadata(null));
        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(ValueSource), new PropertyMetadata(null));
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
