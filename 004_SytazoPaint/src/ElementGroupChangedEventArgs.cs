/*
 * Carries a group and its member elements for group and ungroup notifications. A routed form
 * serves the element tree, and a plain form serves ordinary .NET events and can be built from the
 * routed one. Both constructors reject null input and keep an Element[] argument as the same array
 * instead of copying it.
 */
using System;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint
{
    public class ElementGroupChangedRoutedEventArgs : RoutedEventArgs
    {
        [NotNull]
        public GroupElement Group { get; }

        [NotNull]
        public Element[] Elements { get; }

        public ElementGroupChangedRoutedEventArgs([NotNull] RoutedEvent routedEvent, [NotNull] GroupElement group,
            [NotNull] IEnumerable<Element> elements)
        {
            if (routedEvent == null) throw new ArgumentNullException(nameof(routedEvent));
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (elements == null) throw new ArgumentNullException(nameof(elements));

            // Only the two grouping events are accepted; any other routed event throws an
            // ArgumentException with no message.
            if (routedEvent != GroupElement.GroupedEvent && routedEvent != GroupElement.UngroupedEvent)
                throw new ArgumentException();

            RoutedEvent = routedEvent;
            Group = group;
            Elements = (elements as Element[]) ?? elements.ToArray();
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            // The cast throws InvalidCastException if a handler of another delegate type was
            // registered for these events.
            var handler = (ElementGroupChangedRoutedEventHandler)genericHandler;

            // ReSharper disable once PossibleNullReferenceException
            handler(genericTarget, this);
        }
    }

    public class ElementGroupChangedEventArgs : EventArgs
    {
        [UsedImplicitly]
        public GroupElement Group { get; private set; }

        [NotNull]
        [UsedImplicitly]
        public Element[] Elements { get; private set; }

        public ElementGroupChangedEventArgs([NotNull] GroupElement group, [NotNull] IEnumerable<Element> elements)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (elements == null) throw new ArgumentNullException(nameof(elements));

            Group = group;
            Elements = (elements as Element[]) ?? elements.ToArray();
        }

        public static ElementGroupChangedEventArgs FromRoutedEventArgs(ElementGroupChangedRoutedEventArgs e)
        {
            // Passes the routed arguments' array, which the constructor keeps as it is, so both
            // objects share a single Elements array.
            return new ElementGroupChangedEventArgs(e.Group, e.Elements);
        }
    }
}
