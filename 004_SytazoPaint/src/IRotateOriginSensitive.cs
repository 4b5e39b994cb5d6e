/*
 * Given a point, returns a flag and a point used as the rotation origin.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    public interface IRotateOriginSensitive
    {
        Tuple<bool, Point> TryGetSensitivePoint(Point point);
    }
}
