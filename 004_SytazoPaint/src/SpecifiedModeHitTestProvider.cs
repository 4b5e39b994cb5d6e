/*
 * Hit-test provider for an element that is already known. Element is fixed at construction and
 * null is rejected, while its slide is looked up lazily on first access.
 */
using System;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public sealed class SpecifiedModeHitTestProvider : IModeHitTestProvider
    {
        private readonly Lazy<Slide> _slideLazy;

        public Slide Slide => _slideLazy.Value;
        public Element Element { get; }

        public SpecifiedModeHitTestProvider([NotNull]Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            _slideLazy = new Lazy<Slide>(() => Slide.GetSlide(element), false);
            Element = element;
        }
    }
}
