/*
 * Supplies the angles that rotation reacts to and the alignment result for a given angle.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    public interface IRotateSensitive
    {
        List<double> GetSensitiveAngles();

        AlignResult GetAlignResult(double angle);
    }
}
