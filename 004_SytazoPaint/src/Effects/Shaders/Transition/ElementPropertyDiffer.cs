/*
 * Abstract base for objects that animate the difference between two elements of the same runtime
 * type. The constructor rejects null elements and mismatched types. Subclasses supply start, stop
 * and equality logic and call OnCompleted to raise Completed.
 */
using System;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    internal abstract class ElementPropertyDiffer
    {
        /// <summary>
        /// Occurs when an AnimationClock passes the value of its Completed property or
        /// is removed from an animated property by other means.
        /// </summary>
        public event EventHandler Completed;

        protected Element ElementA { get;  }
        protected Element ElementB { get;  }

        protected ElementPropertyDiffer(Element elementA, Element elementB)
        {
            if (elementA == null)
            {
                throw new ArgumentNullException(nameof(elementA));
            }

            if (elementB == null)
            {
                throw new ArgumentNullException(nameof(elementB));
            }

            // The runtime types are compared exactly, so a subclass and its base type count as
            // different.
            if (elementA.GetType() != elementB.GetType())
            {
                throw new ArgumentException($"Same type between {nameof(elementA)} and {nameof(elementB)} expected.");
            }

            ElementA = elementA;
            ElementB = elementB;
        }

        public abstract void StartTransform(int delay, int duration);

        public abstract void StopTransform();

        public abstract bool IsEqual();

        protected void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
