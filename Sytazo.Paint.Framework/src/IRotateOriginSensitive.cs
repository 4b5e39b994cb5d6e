/*
 * Returns a bool-and-point tuple for a given point, in the style of a Try method.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface IRotateOriginSensitive
    {
        Tuple<bool, Point> TryGetSensitivePoint(Point point);
    }
}
