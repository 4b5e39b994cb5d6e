/*
 * Picks the controller model; V2 searches for product id 3920, others 3878.
 */
namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public enum MCUVersion
    {
        V1 = 1,
        V2 = 2
    }
}
