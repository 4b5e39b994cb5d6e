/*
 * Turns a fixed XAML value into a one-way binding to the nearest ancestor Board's ContentScale.
 * The value is passed as the converter parameter, so the target property receives value divided by
 * scale. Subclasses only supply Value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Sytazo.Paint.Markups
{
    public abstract class BoardUnitExtension : MarkupExtension
    {
        protected abstract object Value { get; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget target))
            {
                throw new InvalidOperationException("只能在 XAML 中使用 BoardUnitExtension。");
            }
            // Inside templates WPF reports a shared target whose type name ends in SharedDp.
            // Returning the extension itself lets ProvideValue run again for each real target.
            if (target.TargetObject.ToString().EndsWith("SharedDp"))
            {
                return this;
            }
            // With a Setter as the target there is no element to bind on, so the casts below would
            // fail.
            if (target.TargetObject is Setter)
            {
                throw new InvalidOperationException("请不要在 Setter 中使用 BoardUnitExtension 类型。如需使用动态值，请使用：{Binding Value, Source={StaticResource XXValueSource}}。");
            }
            return BindingAndProvideValue(serviceProvider, (DependencyObject)target.TargetObject, (DependencyProperty)target.TargetProperty);
        }

        protected object BindingAndProvideValue(IServiceProvider serviceProvider, DependencyObject d, DependencyProperty p)
        {
            var binding = new Binding(Board.ContentScaleProperty.Name)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Board) },
                Mode = BindingMode.OneWay,
                Converter = BoardContentScaleConverter.Instance,
                ConverterParameter = Value,
            };
            // The binding is attached to d and p first. The binding's own ProvideValue result is
            // then returned for XAML to assign.
            BindingOperations.SetBinding(d, p, binding);
            return binding.ProvideValue(serviceProvider);
        }
    }
}
