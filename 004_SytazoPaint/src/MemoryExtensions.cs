/*
 * Raises FlexibleImage's Reloading routed event on a slide and on each UIElement in its logical
 * tree, runs a callback, then raises Reloaded on the same set. ReloadElements passes false, so it
 * raises only Reloading. The UseReloadedElements overloads raise Reloaded in a finally block, so
 * Reloaded fires even when the callback throws. IterateChildren walks depth-first and yields each
 * node before its children.
 */
using Sytazo.Paint.Images;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public static class MemoryExtensions
    {
        public static void ReloadElements(this Slide slide)
        {
            // The callback does nothing and the false flag suppresses Reloaded, so only Reloading
            // is raised.
            slide.UseReloadedElements<object>(() => null, false);
        }

        public static void UseReloadedElements([NotNull] this Slide slide, [NotNull] Action action)
        {
            slide.UseReloadedElements<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T UseReloadedElements<T>([NotNull] this Slide slide, [NotNull] Func<T> func)
        {
            return slide.UseReloadedElements(func, true);
        }
        
        private static T UseReloadedElements<T>([NotNull] this Slide slide, [NotNull] Func<T> func, bool @finally)
        {
            if (slide == null)
            {
                throw new ArgumentNullException("slide");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func");
            }

            // One arguments object is used for every element in the walk.
            var eventToReloading = new RoutedEventArgs(FlexibleImage.ReloadingEvent);

            // The slide itself is yielded first, before the predicate is applied to any child.
            foreach (var child in slide.IterateChildren(x => x is UIElement))
            {
                ((UIElement)child).RaiseEvent(eventToReloading);
            }

            try
            {
                return func();
            }
            finally
            {
                // Runs whether func returns or throws, so Reloaded follows Reloading in every case
                // except ReloadElements.
                if (@finally)
                {
                    var eventToReloaded = new RoutedEventArgs(FlexibleImage.ReloadedEvent);
                    foreach (var child in slide.IterateChildren(x => x is UIElement))
                    {
                        ((UIElement)child).RaiseEvent(eventToReloaded);
                    }
                }
            }
        }

        private static IEnumerable<DependencyObject> IterateChildren(this DependencyObject d, Predicate<DependencyObject> predicate)
        {
            yield return d;

            var children = LogicalTreeHelper.GetChildren(d);

            // Children that are not DependencyObjects are skipped. A child that fails the
            // predicate is skipped together with its whole subtree. A null predicate accepts every
            // child.
            foreach (var child in children.OfType<DependencyObject>().Where(x => predicate?.Invoke(x) ?? true))
            {
                var innerResult = IterateChildren(child, predicate);

                foreach (var r in innerResult)
                {
                    yield return r;
                }
            }
        }
    }
}
