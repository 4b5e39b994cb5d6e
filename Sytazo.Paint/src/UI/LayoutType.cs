namespace Sytazo.Paint.UI
{
    /// <summary>
    /// 布局类型
    /// </summary>
    public enum LayoutType
    {
        /// <summary>
        /// 缩放 布局
        /// </summary>
        Default = Zoom,

        /// <summary>
        /// 缩放 布局
        /// </summary>
        Zoom =0,

        /// <summary>
        /// 网格 布局
        /// </summary>
        Grid,

        /// <summary>
        /// 栈面板 布局
        /// </summary>
        StackPanel
    }
}
