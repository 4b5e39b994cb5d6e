namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 图形的鼠标图标资源类
    /// </summary>
    public static class ShapeCurInfo
    {
        /// <summary>
        /// 拖拽点的时鼠标的图标资源
        /// </summary>
        public const string DragCur = "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/DragNode.cur";

        /// <summary>
        /// 增加点时鼠标的图标资源
        /// </summary>
        public const string AddNodeCur = "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/AddNode.cur";

        /// <summary>
        /// 光标悬停时请变化的图标资源
        /// </summary>
        public const string HoverCur = "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/DrawFreeCur.cur";

        /// <summary>
        /// 拖动鼠标的图标资源
        /// </summary>
        public const string MoveCur = "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/Move.cur";
    }
}
