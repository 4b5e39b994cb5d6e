/*
 * Immutable event data carrying a position and whether it belongs to the horizontal or the
 * vertical bar, both fixed in the constructor.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Table
{
    public class TableBarDataEventArgs : EventArgs
    {
        private readonly bool isHorizontal;

        public bool IsHorizontal => isHorizontal;

        private readonly Point position;

        public Point Position => position;

        public TableBarDataEventArgs(Point position, bool isHorizontal)
        {
            this.position = position;
            this.isHorizontal = isHorizontal;
        }
    }
}
