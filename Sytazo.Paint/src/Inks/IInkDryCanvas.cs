/*
 * Pairs a settable IInkSynchronizer with a read-only InkCanvas for the implementer.
 */
using System.Windows.Ink;

namespace Sytazo.Paint.Inks
{
    internal interface IInkDryCanvas
    {
        IInkSynchronizer InkSynchronizer { get; set; }

        InkCanvas InkCanvas { get; }
    }
}
