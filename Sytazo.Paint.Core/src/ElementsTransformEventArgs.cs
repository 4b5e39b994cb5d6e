using Sytazo.Windows.Controls;

namespace Sytazo.Paint {
    /// <summary>
    /// Represents a list of <see cref="IElement"/> that have been transformed at least once and provides event data for a event.
    /// </summary>
    public class ElementsTransformEventArgs : ElementsEventArgs {
        /// <summary>
        /// The transform that is mantained during all transforms.
        /// </summary>
        public TransformDelta Accumulation { get; private set; }

        /// <summary>
        /// The transform that only performed during the latest manipulation.
        /// </summary>
        public TransformDelta Delta { get; private set; }

        public ElementsTransformEventArgs(IElement element, Slide slide, TransformDelta accumulation, TransformDelta delta)
            : base(element, slide) {
                // Accumulation covers the whole transform so far, while Delta covers only the
                // latest step.
                Accumulation = accumulation;
            Delta = delta;
        }

        public ElementsTransformEventArgs(System.Collections.Generic.IEnumerable<IElement> elements, Slide slide, TransformDelta accumulation,TransformDelta delta)
            : base(elements, slide) {
            Accumulation = accumulation;
            Delta = delta;
        }
    }
}
