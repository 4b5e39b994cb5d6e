/*
 * Walks up the visual tree from a node's parent and returns the first ancestor assignable to T, or
 * null once it passes the root.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features
{
    internal static class VisualTreeExtensions
    {
        internal static T FindVisualAncestorByInterface<T>([NotNull] this DependencyObject source)
            where T : class
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            Func<DependencyObject, DependencyObject> getParent = VisualTreeHelper.GetParent;

            // The search starts at the parent, so source itself is never returned even if it is a
            // T.
            var current = getParent(source);

            while (current is not null)
            {
                if (current is T t)
                    return t;

                current = getParent(current);
            }

            return null;
        }
    }
}
