/*
 * The scaled pressure is whatever StrokeNodeIterator.GetNormalizedPressureFactor returns for the
 * given factor.
 */
using Sytazo.Internal.Ink;

namespace Sytazo.Paint.Inks.PointToGeometry;

internal class DefaultPressureFactorToScaleConverter : IPressureFactorToScaleConverter
{
    public float PressureFactorToScalePressureFactor(float pressureFactor)
    {
        return StrokeNodeIterator.GetNormalizedPressureFactor(pressureFactor);
    }
}
