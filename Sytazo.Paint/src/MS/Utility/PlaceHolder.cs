/*
 * An empty internal class in the MS.Utility namespace, with no members.
 */
using Sytazo.Core;
using IO = System.IO;

namespace MS.Utility
{
    internal class PlaceHolder
    {
        
    }
}
