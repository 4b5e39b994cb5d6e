namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <see cref="RoutedInnerCollectionChangedEventArgs{T}"/> 委托。
    /// </summary>
    /// <typeparam name="T"> 集合所包含的类型。 </typeparam>
    /// <param name="sender"> 触发的对象。 </param>
    /// <param name="e"> 事件参数。 </param>
    public delegate void RoutedInnerCollectionChangedEventHandler<T>(object sender, RoutedInnerCollectionChangedEventArgs<T> e);
}
