/*
 * Points one dependency property of a FrameworkElement at a dynamic resource, chosen by two
 * attached values: the property to set and the resource key. The link is made only when Property
 * changes, so ResourceKey has to be set first; changing ResourceKey afterwards leaves the old
 * reference in place.
 */
using System.Windows;

namespace Sytazo.DordaVan.Helper
{
    /// <summary>
    /// 控制指定的属性
    /// </summary>
    public static class ResourceHelper
    {
        #region Property

        public static readonly DependencyProperty PropertyProperty = DependencyProperty.RegisterAttached(
            "Property",
            typeof(DependencyProperty),
            typeof(ResourceHelper),
            new PropertyMetadata(null, PropertyChangedCallback)
        );

        /// <summary>
        /// Reads both values through the getters rather than from e.NewValue, and returns without
        /// effect for a non-FrameworkElement, a null property, or a null or empty key.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as FrameworkElement;
            var property = GetProperty(d);
            var resource = GetResourceKey(d);

            if (target == null || property == null || string.IsNullOrEmpty(resource))
                return;

            // A resource reference, unlike a one-off lookup, follows later changes to the resource
            // under that key.
            target.SetResourceReference(property, resource);
        }

        public static void SetProperty(DependencyObject element, DependencyProperty value)
        {
            element.SetValue(PropertyProperty, value);
        }

        public static DependencyProperty GetProperty(DependencyObject element)
        {
            return (DependencyProperty) element.GetValue(PropertyProperty);
        }

        #endregion

        #region ResourceKey

        public static readonly DependencyProperty ResourceKeyProperty = DependencyProperty.RegisterAttached(
            "ResourceKey",
            typeof(string),
            typeof(ResourceHelper),
            new PropertyMetadata(null)
        );

        public static void SetResourceKey(DependencyObject element, string value)
        {
            element.SetValue(ResourceKeyProperty, value);
        }

        public static string GetResourceKey(DependencyObject element)
        {
            return (string) element.GetValue(ResourceKeyProperty);
        }

        #endregion
    }
}
