/*
 * Lists the sensitive rotation angles and yields an alignment result for each angle.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface IRotateSensitive
    {
        List<double> GetSensitiveAngles();
        AlignResult GetAlignResult(double angle);
    }
}
