/*
 * Event data naming one or more elements and the slide they belong to. Both constructors throw
 * when the element argument or the slide is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public class ElementsEventArgs : EventArgs
    {
        private readonly IReadOnlyCollection<Element> elements;
        private readonly Slide slide;

        [NotNull]
        public IReadOnlyCollection<Element> Elements => this.elements;

        [NotNull]
        public Slide Slide => this.slide;

        /// <summary>
        /// A single element is wrapped in a one-item array, so Elements has the same shape from
        /// both constructors.
        /// </summary>
        public ElementsEventArgs([NotNull]Element element, [NotNull]Slide slide)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            this.elements = new Element[] { element };
            this.slide = slide ?? throw new ArgumentNullException(nameof(slide));
        }

        public ElementsEventArgs(
            [NotNull, ItemNotNull]IEnumerable<Element> elements,
            [NotNull]Slide slide)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // The sequence is copied into a list and wrapped read-only, so later changes to the
            // source do not show. An empty sequence gives an empty Elements.
            this.elements = new ReadOnlyCollection<Element>(elements.ToList());
            this.slide = slide ?? throw new ArgumentNullException(nameof(slide));
        }
    }
}
