/*
 * Markup extensions that turn a fixed value in board units into a binding on the nearest Board's
 * ContentScale, so the target property receives value / scale and looks the same size at every
 * zoom. ProvideValue rejects uses outside XAML and inside Setters and defers uses in shared
 * resource templates; BindingAndProvideValue then attaches the binding. BoardDoubleUnit and
 * BoardThicknessUnit only supply the value to be divided. BoardContentScaleConverter does the
 * division for each target type, and ValueSource is a plain holder with Source and Value
 * dependency properties, the form that the Setter error message points to.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Sytazo.ComponentModel;

namespace Sytazo.Paint.Framework.Controls
{
    /// <summary>
    /// 板块相关的标记扩展。
    /// </summary>
    public abstract class BoardUnitExtension : MarkupExtension
    {
        /// <inheritdoc />
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Only callers that expose IProvideValueTarget, such as the XAML loader, can use the
            // extension; any other caller throws.
            if (!(serviceProvider.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget target))
            {
                throw new InvalidOperationException("只能在 XAML 中使用 BoardUnitExtension。");
            }

            // Returning the extension itself defers evaluation until the template is built against
            // a real element.
            if (target.TargetObject.ToString().EndsWith("SharedDp"))
            {
                // 模板定义在 Resources 时需要的特殊处理
                // 不这样处理会导致生成的代码错误
                return this;
            }

            if (target.TargetObject is Setter)
            {
                throw new InvalidOperationException("请不要在 Setter 中使用 BoardUnitExtension 类型。如需使用动态值，请使用：{Binding Value, Source={StaticResource XXValueSource}}。");
            }

            // The casts expect a dependency property on a DependencyObject; any other target
            // throws InvalidCastException.
            return BindingAndProvideValue(serviceProvider, (DependencyObject) target.TargetObject, (DependencyProperty) target.TargetProperty);
        }

        /// <summary>
        /// 返回扩展的实际值。
        /// </summary>
        protected abstract object Value { get; }

        /// <summary>
        /// 前置绑定后后置提供值。
        /// </summary>
        protected object BindingAndProvideValue(IServiceProvider serviceProvider, DependencyObject d, DependencyProperty p)
        {
            // In debug design mode the unscaled value is returned directly, with no Board lookup.
            if (DebuggingProperties.IsDebug && DesignerProperties.GetIsInDesignMode(d))
            {
                return Value;
            }

            // FindAncestor resolves the Board once d is in the tree. The converter receives Value
            // as its parameter, so 8 at scale 2 gives 4.
            var binding = new Binding(Board.ContentScaleProperty.Name)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(Board)
                }, Mode = BindingMode.OneWay, Converter = BoardContentScaleConverter.Instance, ConverterParameter = Value
            };
            BindingOperations.SetBinding(d, p, binding);
            // The binding has already been set on d; this returns the binding's own value for the
            // target.
            return binding.ProvideValue(serviceProvider);
        }
    }

    /// <inheritdoc />
    public class BoardDoubleUnit : BoardUnitExtension
    {
        /// <inheritdoc />
        public BoardDoubleUnit()
        {
        }

        /// <inheritdoc />
        public BoardDoubleUnit(double value)
        {
            DoubleValue = value;
        }

        /// <inheritdoc cref="DoubleValue"/>
        [ConstructorArgument("value")]
        public double DoubleValue { get; set; }

        /// <inheritdoc />
        protected override object Value => DoubleValue;
    }

    /// <inheritdoc />
    public class BoardThicknessUnit : BoardUnitExtension
    {
        /// <inheritdoc />
        public BoardThicknessUnit()
        {
        }

        /// <inheritdoc />
        public BoardThicknessUnit(Thickness value)
        {
            ThicknessValue = value;
        }

        /// <inheritdoc cref="ThicknessValue"/>
        [ConstructorArgument("value")]
        public Thickness ThicknessValue { get; set; }

        /// <inheritdoc />
        protected override object Value => ThicknessValue;
    }

    /// <summary>
    /// 值源。
    /// </summary>
    public class ValueSource : DependencyObject
    {
        /// <inheritdoc />
        public ValueSource()
        {
        }

        /// <summary>
        /// <see cref="Source"/> 的依赖属性。
        /// </summary>
        public static readonly DependencyProperty SourceProperty
            = DependencyProperty.Register("Source", typeof(object), typeof(ValueSource), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="Value"/> 的依赖属性。
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(object), typeof(ValueSource), new PropertyMetadata(null));

        /// <summary>
        /// 值的来源。
        /// </summary>
        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// 值。
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    /// <inheritdoc />
    public class BoardContentScaleConverter : IValueConverter
    {
        /// <summary>
        /// One stateless instance, shared by these extensions and by BoardUnitBox.
        /// </summary>
        public static readonly BoardContentScaleConverter Instance = new BoardContentScaleConverter();

        #region IValueConverter Members

        /// <summary>
        /// Picks the result from targetType and from whether the parameter is a number. Example:
        /// Thickness(4,2,4,2) at scale 2 becomes Thickness(2,1,2,1), while a double parameter for a
        /// Thickness target gives a uniform thickness. The value must be a boxed double or the cast
        /// throws.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var scale = (double) value;
            if (targetType == typeof(GridLength))
            {
                return new GridLength((double) parameter / scale);
            }

            if (targetType == typeof(Thickness))
            {
                if (parameter is double d)
                {
                    return new Thickness(d / scale);
                }
                else
                {
                    var thickness = (Thickness) parameter;
                    return new Thickness(thickness.Left / scale, thickness.Top / scale, thickness.Right / scale, thickness.Bottom / scale);
                }
            }

            if (targetType == typeof(CornerRadius))
            {
                if (parameter is double d)
                {
                    return new CornerRadius(d / scale);
                }
                else
                {
                    var cornerRadius = (CornerRadius) parameter;
                    return new CornerRadius(cornerRadius.TopLeft / scale, cornerRadius.TopRight / scale, cornerRadius.BottomRight / scale, cornerRadius.BottomLeft / scale);
                }
            }

            // Any other target gets parameter / scale when the parameter is a double, and 0
            // otherwise.
            if (parameter is double) return (double) parameter / (double) value;

            return 0d;
        }

        /// <summary>
        /// Conversion works one way only; every binding that uses this converter is OneWay.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
