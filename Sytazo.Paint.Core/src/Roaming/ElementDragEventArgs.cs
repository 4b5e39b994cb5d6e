using System;

namespace Sytazo.Paint.Roaming
{
    /// <summary>
    /// Carries one drag step. Elements is settable so a DragStarted handler can narrow the set the
    /// whole drag works on.
    /// </summary>
    public class ElementDragEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current element to be uanipulated
        /// </summary>
        public IElement[] Elements { get; set; }
        /// <summary>
        /// Gets the offset from last time this event occured
        /// </summary>
        public SlideVector Offset { get; private set; }
        /// <summary>
        /// Gets the accumulated offset to the beginning
        /// </summary>
        public SlideVector AccumulatedOffset { get; private set; }
        /// <summary>
        /// Gets the pointing device's position.
        /// </summary>
        public SlidePoint Position { get; private set; }

        public ElementDragEventArgs(
            IElement[] elements,
            SlideVector offset,
            SlideVector accumulatedOffset,
            SlidePoint position)
        {
            // Offset and AccumulatedOffset are zero vectors when the drag starts; Offset is zero
            // on completion too.
            this.Elements = elements;
            this.Offset = offset;
            this.AccumulatedOffset = accumulatedOffset;
            this.Position = position;
        }
    }
}
