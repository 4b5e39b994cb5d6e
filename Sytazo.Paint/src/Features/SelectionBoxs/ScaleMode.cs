using System;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 缩放模式
    /// </summary>
    [Flags]
    public enum ScaleMode
    {
        /// <summary>
        /// Top-left
        /// </summary>
        LeftTop = 0,

        /// <summary>
        /// Top-right
        /// </summary>
        RigthTop = 1,

        /// <summary>
        /// Bottom-left
        /// </summary>
        LeftBottom = 2,

        /// <summary>
        /// Bottom-right
        /// </summary>
        RightBottom = 3,

        /// <summary>
        /// Top-center
        /// </summary>
        CenterTop = 4,

        /// <summary>
        /// Mind part left
        /// </summary>
        CenterLeft = 5,

        /// <summary>
        /// Bottom-center
        /// </summary>
        CenterBottom = 6,

        /// <summary>
        /// Mind part right
        /// </summary>
        CenterRight = 7
    }
}
