/*
 * Base class for transitions between two elements of the same runtime type, checked in the
 * constructor. Subclasses implement start, stop and the equality test and call OnCompleted when
 * done. Handlers for the Completed event are stored with lock-free add and remove loops.
 */
using System;
using System.Threading;
using Sytazo.Paint.Framework;


namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// A and B are fixed at construction and never null.
    /// </summary>
    internal abstract class ElementPropertyDiffer
    {
        private readonly Element _elementA;
        private readonly Element _elementB;
        private EventHandler _completed;

        public abstract void StartTransform(int delay, int duration);
        public abstract void StopTransform();
        public abstract bool IsEqual();

        protected Element ElementA { get { return _elementA; } }
        protected Element ElementB { get { return _elementB; } }

        public event EventHandler Completed
        {
            // Read, combine, then swap only if no other thread changed the field meanwhile.
            // Otherwise retry, so concurrent subscriptions are not lost.
            add
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    original = _completed;
                    modified = (EventHandler)Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }

            remove
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    original = _completed;
                    // Removing a handler that was never added leaves the delegate unchanged.
                    modified = (EventHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }
        }

        protected ElementPropertyDiffer(Element elementA, Element elementB)
        {
            if (null == elementA)
            {
                throw new ArgumentNullException(nameof(elementA));
            }

            if (null == elementB)
            {
                throw new ArgumentNullException(nameof(elementB));
            }

            // Exact runtime types must match, so a base type and a subtype are rejected.
            if (elementA.GetType() != elementB.GetType())
            {
                throw new ArgumentException("Same type between elementA and elementB expected.");
            }

            _elementA = elementA;
            _elementB = elementB;
        }

        protected void OnCompleted()
        {
            // The local copy means a concurrent removal cannot turn the field null between the
            // check and the call.
            var handler = _completed;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
