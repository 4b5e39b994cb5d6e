/*
 * Event data listing element deltas for a slide. The constructor copies the deltas into a new
 * list, so later changes to the source sequence do not affect it. IsFinalState defaults to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint {
    public class ElementsChangedEventArgs : EventArgs {
        public ElementsChangedEventArgs(IEnumerable<ElementDelta> deltaCollection, Slide slide,bool isFinalState = true) {
            DeltaCollection = deltaCollection.ToList();
            Slide = slide;
            IsFinalState = isFinalState;
        }

        public ICollection<ElementDelta> DeltaCollection {
            get; private set;
        }

        public Slide Slide {
            get; private set;
        }

        public bool IsFinalState { get; private set; }
    }
}
