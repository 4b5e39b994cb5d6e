/*
 * Routed event data for a change in an element's clip geometry, holding the element and its old
 * and new clip geometries.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class ElementClipGeometryChangedEventArgs : RoutedEventArgs
    {
        private Element element;
        private readonly Geometry newClipGeometry;
        private readonly Geometry oldClipGeometry;

        /// <summary>
        /// The element is passed to the base as the event source and is also kept in Element. The
        /// geometries are stored as given, and either may be null.
        /// </summary>
        public ElementClipGeometryChangedEventArgs(
            RoutedEvent routedEvent,
            Element element,
            Geometry oldClipGeometry,
            Geometry newClipGeometry)
            : base(routedEvent, element)
        {
            this.Element = element;

            this.oldClipGeometry = oldClipGeometry;
            this.newClipGeometry = newClipGeometry;
        }


        public Element Element
        {
            get { return this.element; }
            // Only the constructor sets this, so Element always equals the element given at
            // construction.
            private set { this.element = value; }
        }


        public Geometry NewClipGeometry => this.newClipGeometry;

        public Geometry OldClipGeometry => this.oldClipGeometry;
    }
}
