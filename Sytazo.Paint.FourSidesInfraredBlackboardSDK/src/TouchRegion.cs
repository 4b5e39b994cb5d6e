/*
 * Which board half a touch came from; RightBoard shifts X rightward.
 */
namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public enum TouchRegion
    {
        LeftBoard = 0x00,
        RightBoard = 0x01
    }
}
