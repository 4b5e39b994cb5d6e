/*
 * Collects the reference lines that a slide and a set of its elements offer into one merged
 * ElementAlignments. The slide's own customized lines go in first. Each element then adds either
 * its ICustomAlignments lines or, if it has none, six default lines taken from its bounds. All of
 * them pass through ElementsAlignmentsBuilder, which folds lines at the same rounded position into
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    public static class AlignmentGenerator
    {
        /// <exception cref="ArgumentNullException"><paramref name="slide"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="elements"/> is null.</exception>
        [NotNull]
        [Pure]
        public static ElementAlignments GetAlignments([NotNull] Slide slide, [NotNull] IEnumerable<IElement> elements)
        {
            if (slide == null)
                throw new ArgumentNullException("slide");
            if (elements == null)
                throw new ArgumentNullException("elements");

            var builder = new ElementsAlignmentsBuilder();
            // Unlike the element results below, the slide's lines are not checked for null, and
            // Union throws ArgumentNullException if they are null.
            builder.Union(slide.GetCustomizedAlignments(slide.ReferenceElement));

            // The query is lazy and runs element by element inside the loop below. Elements whose
            // customized lines come back null add nothing.
            var alignmentsCollection = from element in elements
                                       let alignmentElement = element as ICustomAlignments
                                       let currentRefAlignments = alignmentElement
                                       == null ? GetDefaultAlignments(slide, element) :
                                       alignmentElement.GetCustomizedAlignments(slide.ReferenceElement)
                                       where currentRefAlignments != null
                                       select currentRefAlignments;

            foreach (var alignments in alignmentsCollection)
            {
                builder.Union(alignments);
            }

            return builder.ToAlignments();
        }

        /// <exception cref="ArgumentNullException"><paramref name="slide"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is null.</exception>
        [NotNull]
        [Pure]
        private static ElementAlignments GetDefaultAlignments([NotNull] Slide slide, [NotNull] IElement element)
        {
            if (slide == null)
                throw new ArgumentNullException("slide");
            if (element == null)
                throw new ArgumentNullException("element");

            // Bounds Left 10, Right 30, Top 0, Bottom 20 give horizontal lines at Y 0, 10 and 20
            // spanning X 10 to 30, and vertical lines at X 10, 20 and 30 spanning Y 0 to 20.
            var bounds = element.GetBounds(slide);
            var centerX = (bounds.Left + bounds.Right) / 2;
            var centerY = (bounds.Top + bounds.Bottom) / 2;

            var horizontalLines = new[]
            {
                new AlignmentLine(bounds.Top, bounds.Left, bounds.Right, AlignmentLineType.Boundary),
                new AlignmentLine(centerY, bounds.Left, bounds.Right, AlignmentLineType.Center),
                new AlignmentLine(bounds.Bottom, bounds.Left, bounds.Right, AlignmentLineType.Boundary)
            };

            var verticalLines = new[]
            {
                new AlignmentLine(bounds.Left, bounds.Top, bounds.Bottom, AlignmentLineType.Boundary),
                new AlignmentLine(centerX, bounds.Top, bounds.Bottom, AlignmentLineType.Center),
                new AlignmentLine(bounds.Right, bounds.Top, bounds.Bottom, AlignmentLineType.Boundary)
            };

            // No orientation is passed here; the ElementAlignments constructor sets it from the
            // array each line is in.
            return new ElementAlignments(horizontalLines, verticalLines);
        }
    }
}
