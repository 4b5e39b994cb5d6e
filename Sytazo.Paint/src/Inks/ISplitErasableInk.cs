/*
 * Yields the Element instances to create for an ink once it is erased.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    internal interface ISplitErasableInk
    {
        IEnumerable<Element> CreateNewInkOnErased();
    }
}
