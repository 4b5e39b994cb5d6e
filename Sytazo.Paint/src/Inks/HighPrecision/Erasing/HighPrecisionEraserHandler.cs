/*
 * Drives one input device's eraser, identified by Id. Each move updates the tester's area and then
 * passes every element of the current slide to the shared ErasingSynchronizer. Subclasses supply
 * the tester and may override the start, move and finish hooks. The finish hooks here do nothing,
 * so turning erase results into slide changes is left to the synchronizer's finish methods.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 一个输入设备的橡皮擦：每次移动后用 <see cref="ErasingTester"/> 测试页面上的笔迹，擦除结果交给 <see cref="ErasingSynchronizer"/>
    /// </summary>
    public abstract class HighPrecisionEraserHandler : IHighPrecisionEraserHandler
    {
        protected HighPrecisionEraserHandler(int id, Slide currentSlide, EraserSettings eraserSettings, Board board,
            ErasingSynchronizer erasingSynchronizer)
        {
            Id = id;
            CurrentSlide = currentSlide;
            EraserSettings = eraserSettings;
            Board = board;
            ErasingSynchronizer = erasingSynchronizer;
        }

        public int Id { get; }

        protected Slide CurrentSlide { get; }

        protected EraserSettings EraserSettings { get; }

        protected Board Board { get; }

        protected ErasingSynchronizer ErasingSynchronizer { get; }

        /// <summary>
        /// Supplied by each subclass. It must be ready before StartEraser, whose first step calls
        /// its Move.
        /// </summary>
        protected abstract IErasingTester ErasingTester { get; }

        public void StartEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            // The first move only sets where the eraser went down; the touched spot is erased at once.
            ErasingTester.Move(eraserTouchEventArgs);
            OnStartEraser(eraserTouchEventArgs);
            Erase();
        }

        public void ContinueEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            // Moving and erasing happen in OnContinueEraser, so an override that skips the base
            // call stops both.
            OnContinueEraser(eraserTouchEventArgs);
        }

        public void FinishEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            OnFinishEraser(eraserTouchEventArgs);
        }

        public virtual void CompleteEraser()
        {
        }

        protected virtual void OnStartEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
        }

        protected virtual void OnContinueEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            ErasingTester.Move(eraserTouchEventArgs);
            Erase();
        }

        protected virtual void OnFinishEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
        }

        /// <summary>
        /// 用橡皮擦当前扫过的范围测试页面上所有的笔迹
        /// </summary>
        protected void Erase()
        {
            // Every element is passed; the synchronizer picks which kinds it acts on and skips the
            // rest.
            foreach (Element element in CurrentSlide.Elements.ToList())
            {
                ErasingSynchronizer.Erase(element, ErasingTester);
            }
        }
    }
}
