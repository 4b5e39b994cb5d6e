/*
 * Deletes elements from a group and keeps the slide consistent with the outcome. When the group
 * reports a different result, the old group leaves the slide and any replacement joins it. The
 * caller classifies that result.
 */
namespace Sytazo.Paint.Features.Elements
{
    using System;
    using System.Collections.Generic;
    using Sytazo.Paint.Framework;

    public static class GroupElementExtention
    {
        public static Element? DeleteElementsFromSlide(this GroupElement groupElement, Slide slide,
            IEnumerable<Element> elements)
        {
            if (groupElement == null)
            {
                throw new ArgumentNullException(nameof(groupElement));
            }

            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            // DeleteElements decides what survives: the same group, a replacement element, or null
            // when nothing is left.
            var newGroupElement = groupElement.DeleteElements(elements);
            // When the group is unchanged, the slide is left alone. Otherwise the old group is
            // always removed, and a replacement is added only when one exists.
            if (!groupElement.Equals(newGroupElement))
            {
                slide.Remove(groupElement);
                if (newGroupElement != null)
                {
                    slide.Add(newGroupElement);
                }
            }

            return newGroupElement;
        }
    }
}
