/*
 * Event data pairing two sequences of PaintTextEditor, one for editors that came in and one for
 * those that went out, kept as given.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// The editors that an element added and removed.
    /// </summary>
    public class InternalTextEditorCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Neither sequence is checked for null here.
        /// </summary>
        public InternalTextEditorCollectionChangedEventArgs(IEnumerable<PaintTextEditor> addedItems, IEnumerable<PaintTextEditor> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IEnumerable<PaintTextEditor> AddedItems { get; }

        public IEnumerable<PaintTextEditor> RemovedItems { get; }
    }
}
