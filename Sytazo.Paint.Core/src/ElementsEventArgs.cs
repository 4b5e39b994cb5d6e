using System;
using System.Collections.Generic;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint {
    /// <summary>
    /// Represents a list of element and provides event data for a event.
    /// </summary>
    public class ElementsEventArgs : EventArgs {
        /// <summary>
        /// Gets the elements.
        /// </summary>
        [NotNull]
        public IEnumerable<IElement> Elements { get; private set; }

        /// <summary>
        /// Gets the slide that <see cref="Elements"/> belong to.
        /// </summary>
        [NotNull]
        public Slide Slide { get; private set; }

        /// <summary>
        /// Unlike the other constructor, this one does not check slide for null.
        /// </summary>
        public ElementsEventArgs([NotNull] IElement element, Slide slide) {
            if(element == null) throw new System.ArgumentNullException("element");
            Elements = new[] { element };
            Slide = slide;
        }

        public ElementsEventArgs([NotNull] IEnumerable<IElement> elements, [NotNull] Slide slide) {
            if(elements == null) throw new System.ArgumentNullException("elements");
            if(slide == null) throw new ArgumentNullException("slide");

            Elements = elements;
            Slide = slide;
        }
    }
}
