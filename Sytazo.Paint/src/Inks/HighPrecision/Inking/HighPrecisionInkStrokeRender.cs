/*
 * Provides one shared ink stroke renderer, created lazily on first access to Instance. Its
 * settings swap in a pressure converter that offsets every pressure factor.
 */
using Sytazo.Paint.Inks.PointToGeometry ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

internal class HighPrecisionInkStrokeRender : InkStrokeRender
{
    private static readonly System.Lazy<HighPrecisionInkStrokeRender> instance = new(( ) => new ()) ;

    private HighPrecisionInkStrokeRender ( ) : base(GetHighPrecisionInkStrokeRenderSettings())
    {
    }

    private static InkStrokeRenderSettings GetHighPrecisionInkStrokeRenderSettings ( ) =>
        new()
        {
            PressureFactorToScaleConverter = new HighPrecisionPressureFactorToScaleConverter() ,
        } ;

    public static HighPrecisionInkStrokeRender Instance => instance.Value ;
}

internal class HighPrecisionPressureFactorToScaleConverter : IPressureFactorToScaleConverter
{
    /// <summary>
    /// Adds 0.001 to the pressure, so a pressure of 0 scales as 0.001 and 0.5 scales as 0.501.
    /// </summary>
    public float PressureFactorToScalePressureFactor ( float stylusPointPressureFactor ) =>
        stylusPointPressureFactor + 0.001f ;
}
