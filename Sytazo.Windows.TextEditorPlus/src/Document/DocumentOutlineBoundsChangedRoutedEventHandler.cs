namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档概述边框改变路由事件的处理器
    /// </summary>
    public delegate void DocumentOutlineBoundsChangedRoutedEventHandler(
        object sender,
        DocumentOutlineBoundsChangedRoutedEventArgs e);
}
