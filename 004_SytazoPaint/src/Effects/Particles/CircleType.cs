/*
 * Names three circle layouts: ring, radial spread and central inward.
 */
namespace Sytazo.Paint.Effects.Particles
{
    public enum CircleType
    {
        Ring,
        RadialSpread,
        CentralInward
    }
}
