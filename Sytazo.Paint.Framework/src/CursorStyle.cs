namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 鼠标光标样式
    /// </summary>
    public enum CursorStyle
    {
        /// <summary>
        /// 默认，接受白板更新
        /// </summary>
        Default = 0,

        /// <summary>
        /// 同 Cursors.SizeNS
        /// </summary>
        NS = 1,

        /// <summary>
        /// 同 Cursors.SizeNESW
        /// </summary>
        NESW = 2,

        /// <summary>
        /// 同 Cursors.SizeWE
        /// </summary>
        WE = 3,

        /// <summary>
        /// 同 Cursors.SizeNWSE
        /// </summary>
        NWSE = 4,

        /// <summary>
        /// 系统内置的光标样式（旋转手指）
        /// </summary>
        Rotate = 5,

        /// <summary>
        /// 同 Cursors.SizeAll
        /// </summary>
        Move = 6,

        /// <summary>
        /// 同 Cursors.IBeam
        /// </summary>
        Text = 7,

        /// <summary>
        /// 光标样式（损坏的圆）
        /// </summary>
        Origin = 8,

        /// <summary>
        /// 光标样式（加号）
        /// </summary>
        AddNode = 9,

        /// <summary>
        /// 光标样式（菱形）
        /// </summary>
        DragNode = 10,

        /// <summary>
        /// 光标样式（笔）
        /// </summary>
        DrawFree = 11,

        /// <summary>
        /// 同 SlideInkBoard 中 Forbid 光标样式
        /// </summary>
        Forbid = 12,

        /// <summary>
        /// 同 SlideInkBoard 中 Selection 光标样式
        /// </summary>
        Selection = 13,

        /// <summary>
        /// 无光标
        /// </summary>
        None = 14,

        /// <summary>
        /// 同 Cursors.Cross
        /// </summary>
        Cross = 15,

        /// <summary>
        ///  细缩放光标
        /// </summary>
        NS_S = 16,

        /// <summary>
        /// Thin west-east resize cursor, paired with NS_S the way WE pairs with NS. Values run from
        /// 0 to 19 with no gaps, so add new styles at the end to keep existing numbers.
        /// </summary>
        WE_S = 17,

        /// <summary>
        /// 抓握
        /// </summary>
        Grasp = 18,

        /// <summary>
        /// 抓握（按下）
        /// </summary>
        Grasp_Pressed = 19
    }
}
