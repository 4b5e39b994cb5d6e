namespace Sytazo.Paint.Gestures
{
    /// <summary>
    /// Receives tap gestures from multitouch input.
    /// </summary>
    public interface ITapGesture
    {
        /// <summary>
        /// 当处理了trace时调用
        /// </summary>
        /// <param name="e"></param>
        void OnTap(MultitouchEventArgs e);
    }
}
