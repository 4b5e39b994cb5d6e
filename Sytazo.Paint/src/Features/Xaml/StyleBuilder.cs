/*
 * Collects dependency-property values for a target type T and turns them into a WPF Style with one
 * Setter per stored property. StyleBuilder holds the values in a dictionary filled through its
 * indexer. ToStyle, which the implicit conversion to Style also calls, builds a new Style on each
 * call. StyleValue wraps any value, compares by the wrapped value and converts implicitly from
 * value types, int, double and Brush.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Xaml
{
    public class StyleBuilder<T> where T : DependencyObject
    {
        private readonly Dictionary<DependencyProperty, StyleValue> _dictionary;

        private readonly string _key;

        public StyleBuilder()
        {
            _dictionary = new Dictionary<DependencyProperty, StyleValue>();
            _key = null;
        }

        public StyleBuilder(string key)
        {
            _dictionary = new Dictionary<DependencyProperty, StyleValue>();
            _key = key;
        }

        [CanBeNull]
        public string Key
        {
            get { return _key; }
        }

        [NotNull]
        public Type TargetType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Setting null stores StyleValue.Null, so the getter never returns null for a property
        /// that was set. Reading an unset property throws KeyNotFoundException, and setting a
        /// property again replaces its value.
        /// </summary>
        public StyleValue this[DependencyProperty property]
        {
            [NotNull]
            get { return _dictionary[property]; }
            [CanBeNull]
            set { _dictionary[property] = value ?? StyleValue.Null; }
        }

        public Style ToStyle()
        {
            var style = new Style(typeof(T));

            foreach (var item in _dictionary)
            {
                // A StyleValue.Null entry becomes a Setter whose value is null.
                style.Setters.Add(new Setter(item.Key, item.Value?.Value));
            }

            return style;
        }

        public static implicit operator Style(StyleBuilder<T> builder)
        {
            return builder.ToStyle();
        }
    }

    public class StyleValue
    {
        internal object Value { get; }
        public StyleValue(object value)
        {
            Value = value;
        }
        /// <summary>
        /// Binds to the StyleValue, object operator, so a StyleValue equals a raw value it wraps:
        /// new StyleValue(3).Equals(3) is true.
        /// </summary>
        public override bool Equals(object other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            if (Value == null)
                return 0;
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            // Object.Equals compares by value through the override above, so any StyleValue
            // wrapping null prints as StyleValue.Null, not only the shared instance.
            if (!Equals(this, Null))
                return $"{nameof(StyleValue)}({Value})";
            return nameof(StyleValue) + "." + nameof(Null);
        }

        private static readonly StyleValue s_null = new StyleValue(null);

        public static StyleValue Null
        {
            get { return s_null; }
        }

        public static bool operator ==(StyleValue left, StyleValue right)
        {
            // A null reference and a StyleValue wrapping null are equal, because both sides reduce
            // to a null value.
            return Equals(left?.Value, right?.Value);
        }

        public static bool operator !=(StyleValue left, StyleValue right)
        {
            return !(left == right);
        }

        public static bool operator ==(StyleValue left, object right)
        {
            if (right is StyleValue rightValue)
                return left == rightValue;

            if (left is null)
                return right is null;

            return Equals(left.Value, right);
        }

        public static bool operator !=(StyleValue left, object right)
        {
            return !(left == right);
        }

        public static bool operator ==(object left, StyleValue right)
        {
            return right == left;
        }

        public static bool operator !=(object left, StyleValue right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Boxes any struct; int and double have their own conversions, which overload resolution
        /// prefers for those types.
        /// </summary>
        public static implicit operator StyleValue(ValueType value)
        {
            return new StyleValue(value);
        }

        public static implicit operator StyleValue(int @int)
        {
            return new StyleValue(@int);
        }

        public static implicit operator StyleValue(double @double)
        {
            return new StyleValue(@double);
        }

        public static implicit operator StyleValue(Brush brush)
        {
            return new StyleValue(brush);
        }
    }
}
