/*
 * Mutable rendering options: a debug flag and an optional pressure converter, which
 * InkStrokeNodeIterator replaces with DefaultPressureFactorToScaleConverter when it is left null.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    public class InkStrokeRenderSettings
    {
        public bool IsInDebugMode
        {
            get => _isInDebugMode;
            set => _isInDebugMode = value;
        }
        private bool _isInDebugMode;

        [CanBeNull]
        public IPressureFactorToScaleConverter PressureFactorToScaleConverter
        {
            get => _pressureFactorToScaleConverter;
            set => _pressureFactorToScaleConverter = value;
        }
        private IPressureFactorToScaleConverter _pressureFactorToScaleConverter;
    }
}
