using System;
using System.Windows;

namespace Sytazo.EasiNote.Utils
{
    /// <summary>
    /// The program's resources (images, brushes) by key: the application's first, then Foundation's own
    /// Resources.xaml.
    /// </summary>
    public static class Resource
    {
        private static ResourceDictionary _foundation;

        private static ResourceDictionary Foundation => _foundation ?? (_foundation = new ResourceDictionary
        {
            Source = new Uri("pack://application:,,,/Sytazo.Foundation;component/Resources.xaml", UriKind.Absolute)
        });

        /// <summary>
        /// The resource, or null when there is none under the key.
        /// </summary>
        public static object Find(string key)
        {
            return Application.Current?.TryFindResource(key) ?? Foundation[key];
        }
    }
}
