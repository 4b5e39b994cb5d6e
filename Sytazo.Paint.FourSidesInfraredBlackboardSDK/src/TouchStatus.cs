using System.Runtime.CompilerServices;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    /// <summary>
    /// DOWN and UP share one value, so an "up" arrives as DOWN.
    /// </summary>
    public enum TouchStatus:byte
    {
        DOWN = 0x4,     //按下 100b
        MOVE = 0x7,     //移动 111b
        UP = 0x4        //弹起 100
    }
}
