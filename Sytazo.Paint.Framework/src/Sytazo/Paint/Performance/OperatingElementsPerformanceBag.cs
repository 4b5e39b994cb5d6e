/*
 * Describes an operation's elements for performance records. ToString lists the types of the
 * operated elements and then the slide's other elements. An implicit conversion lets the bag serve
 * as a detail generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Performance
{
    public class OperatingElementsPerformanceBag
    {
        private readonly Slide slide;
        private readonly IReadOnlyCollection<Element> operatingElements;

        public OperatingElementsPerformanceBag([NotNull] Slide slide, IReadOnlyList<Element> operatingElements)
        {
            this.slide = slide ?? throw new ArgumentNullException(nameof(slide));
            this.operatingElements = operatingElements ?? throw new ArgumentNullException(nameof(operatingElements));
        }

        public OperatingElementsPerformanceBag([NotNull] Slide slide, IEnumerable<Element> operatingElements)
        {
            this.slide = slide ?? throw new ArgumentNullException(nameof(slide));
            // A sequence that is not already a read-only collection is copied into a list, so
            // later reads see the same elements; only null reaches the throw.
            this.operatingElements = operatingElements as IReadOnlyCollection<Element>
                ?? operatingElements?.ToList()
                ?? throw new ArgumentNullException(nameof(operatingElements));
        }

        public override string ToString() =>
            "dynamic: " + FormatElementInfo(operatingElements) + "\r\n" +
            "static: " + FormatElementInfo(slide.Elements.Except(operatingElements));

        /// <summary>
        /// Groups are printed recursively; for example, a group holding elements of types A and B
        /// gives Group[A+B].
        /// </summary>
        private static string FormatElementInfo(Element element) =>
            element is Framework.Elements.IGroupElement group
                ? $"Group[{string.Join("+", FormatElementInfo(group.Elements))}]"
                : element.GetType().Name;

        private static string FormatElementInfo(IEnumerable<Element> elements) =>
            string.Join("+", elements.Select(FormatElementInfo));

        /// <summary>
        /// Binds ToString without running it, so the text is built only when the delegate is
        /// invoked.
        /// </summary>
        public static implicit operator Func<string>(OperatingElementsPerformanceBag bag) => bag.ToString;
    }
}
