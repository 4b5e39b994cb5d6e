namespace Sytazo.Paint
{
    /// <summary>
    /// 图形集发生变化路由事件委托
    /// </summary>
    /// <param name="sender">图形集本身</param>
    /// <param name="e">图形集发生的变更事件信息</param>
    public delegate void RoutedElementsChangedEventHandler(object sender, RoutedElementsChangedEventArgs e);
}
