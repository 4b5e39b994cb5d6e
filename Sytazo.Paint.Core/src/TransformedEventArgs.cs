/*
 * Event data that carries one TransformDelta, which can be replaced after construction.
 */
using System;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint
{
    public class TransformedEventArgs : EventArgs
    {
        public TransformDelta Delta { get; set; }

        public TransformedEventArgs(TransformDelta delta)
        {
            Delta = delta;
        }
    }
}
