/*
 * Event data that pairs a property name with a BoardState, which starts as a new, empty instance.
 */
using System;

namespace Sytazo.Paint
{
    public class BoardStatePropertyEventArgs : EventArgs
    {
        public string PropertyName;
        public BoardState State;
        public BoardStatePropertyEventArgs()
        {
            State = new BoardState();
        }
    }
}
