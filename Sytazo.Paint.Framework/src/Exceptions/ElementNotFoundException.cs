/*
 * An argument exception that also carries the slide in which an element could not be found, so a
 * handler can read it back through CurrentSlide. Each constructor mirrors an ArgumentException
 * constructor and takes the slide as its last parameter.
 */
using System;

namespace Sytazo.Paint.Framework.Exceptions
{
    public class ElementNotFoundException : ArgumentException
    {
        private readonly Slide _currentSlide;

        /// <summary>
        /// Leaves the message to the ArgumentException default.
        /// </summary>
        public ElementNotFoundException(Slide currentSlide)
        {
            _currentSlide = currentSlide;
        }

        public ElementNotFoundException(string message, Slide currentSlide) : base(message)
        {
            _currentSlide = currentSlide;
        }

        public ElementNotFoundException(string message, Exception innerException, Slide currentSlide) : base(message, innerException)
        {
            _currentSlide = currentSlide;
        }

        public ElementNotFoundException(string message, string paramName, Exception innerException, Slide currentSlide) : base(message, paramName, innerException)
        {
            _currentSlide = currentSlide;
        }

        public ElementNotFoundException(string message, string paramName, Slide currentSlide) : base(message, paramName)
        {
            _currentSlide = currentSlide;
        }

        public Slide CurrentSlide => _currentSlide;
    }
}
