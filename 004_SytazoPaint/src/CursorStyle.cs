namespace Sytazo.Paint
{
    /// <summary>
    /// 光标样式
    /// </summary>
    public enum CursorStyle
        {
        /// <summary>
        /// 默认
        /// </summary>
        Default,
        /// <summary>
        /// 南北方向
        /// </summary>
        NS,
        /// <summary>
        /// 东北-西南方向
        /// </summary>
        NESW,
        /// <summary>
        /// 西东方向
        /// </summary>
        WE,
        /// <summary>
        /// 西北-东南方向
        /// </summary>
        NWSE,
        /// <summary>
        /// 旋转
        /// </summary>
        Rotate,
        /// <summary>
        /// 移动
        /// </summary>
        Move,
        /// <summary>
        /// 文本输入光标
        /// </summary>
        Text,
        /// <summary>
        /// 原点
        /// </summary>
        Origin,
        /// <summary>
        /// 添加结点
        /// </summary>
        AddNode,
        /// <summary>
        /// 拖拽结点
        /// </summary>
        DragNode,
        /// <summary>
        /// 自由绘制
        /// </summary>
        DrawFree,
        /// <summary>
        /// 禁止
        /// </summary>
        Forbid,
        /// <summary>
        /// 选择光标
        /// </summary>
        Selection,
        /// <summary>
        /// 不显示
        /// </summary>
        None
    }
}
