/*
 * Declares a single step that turns a Rect into an adjusted Rect, using an untyped tag.
 */
using Sytazo.Paint.Framework;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Sytazo.IO;

namespace Sytazo.Paint.Images
{
    internal interface IBoundsOffsetController
    {
        Rect Adjust(Rect bounds, object tag);
    }
}
