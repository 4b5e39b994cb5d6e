/*
 * Keeps an element and finds the Slide that contains it only when Slide is first read.
 */
using System;

using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 根据元素的容器关系推断模式的提供者。
    /// </summary>
    public sealed class SpecifiedModeHitTestProvider : IModeHitTestProvider
    {
        private readonly Lazy<Slide> _slide;

        private readonly Element _element;

        public Slide Slide => _slide.Value;

        public Element Element => _element;

        public SpecifiedModeHitTestProvider([NotNull] Element element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            // Lazy caches the first result, null included, so a slide found later is not picked
            // up; with isThreadSafe false, no lock guards the lookup.
            _slide = new Lazy<Slide>(() => Slide.GetSlide(element), false);
            _element = element;
        }
    }
}
