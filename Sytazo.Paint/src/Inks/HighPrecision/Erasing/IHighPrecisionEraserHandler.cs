namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 高精度橡皮擦控制器
    /// </summary>
    public interface IHighPrecisionEraserHandler
    {
        /// <summary>
        /// 开始擦除
        /// </summary>
        void StartEraser(EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 继续擦除
        /// </summary>
        void ContinueEraser(EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 完成擦除
        /// </summary>
        void FinishEraser(EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 完成擦除
        /// </summary>
        /// <remarks>当硬件变化的时候调用该类来完成当前操作</remarks>
        void CompleteEraser();
    }
}
