/*
 * Resolves, on first use, the slide under an input position and the element hit there. The
 * hit-test tolerance is chosen by device type from the slide's settings.
 */
using System;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    public sealed class ModeHitTestProvider : IModeHitTestProvider
    {
        /// <summary>
        /// Lazy is created with isThreadSafe false, so each value is computed once on first access
        /// with no locking.
        /// </summary>
        private readonly Lazy<Slide> _slideLazy;
        private readonly Lazy<Element> _elementLazy;

        public Slide Slide => _slideLazy.Value;
        public Element Element => _elementLazy.Value;

        public ModeHitTestProvider([CanBeNull] DependencyObject hittedSource, Point position, DeviceType type)
        {
            // A null source yields no slide, and then Element is null as well.
            _slideLazy = new Lazy<Slide>(() => hittedSource != null
                                                   ? Slide.GetSlide(hittedSource)
                                                   : null, false);
            _elementLazy = new Lazy<Element>(() =>
            {
                var s = Slide;
                if (s == null) return null;
                var allowance = GetAllowance(type);
                return ElementHitTester.HitElement(s, position, allowance, ElementHitTestLevel.Normal);
            }, false);
        }

        private double GetAllowance(DeviceType type)
        {
            var board = Slide;
            var allowance = board?.Settings()?.HitTestTolerance;

            // With no tolerance settings the allowance is 1, as it is for any device type not
            // listed.
            if (allowance == null) return 1;

            switch (type)
            {
                case DeviceType.Mouse:
                    return allowance.Mouse;
                case DeviceType.Touch:
                    return allowance.Touch;
                case DeviceType.Stylus:
                    return allowance.Stylus;
                default:
                    return 1;
            }
        }
    }
}
