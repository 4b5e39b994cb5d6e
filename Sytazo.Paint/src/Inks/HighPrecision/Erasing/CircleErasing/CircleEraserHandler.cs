/*
 * Handles a circle eraser. It plugs a CircleErasingTester into the base handler as its erasing
 * tester, and it keeps an eraser view on the slide in step with the touch: the view is added when
 * erasing starts, moved on each continue and removed when erasing finishes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    internal class CircleEraserHandler : HighPrecisionEraserHandler
    {
        private readonly CircleEraserViewManager _circleEraserViewManager;
        /// <summary>
        /// One tester per handler; the tester keeps state from the previous touch between calls.
        /// </summary>
        private readonly CircleErasingTester _circleErasingTester = new CircleErasingTester();

        public CircleEraserHandler(int id, Slide currentSlide, EraserSettings eraserSettings, Board board, ErasingSynchronizer erasingSynchronizer) : base(id, currentSlide, eraserSettings, board, erasingSynchronizer)
        {
            _circleEraserViewManager = new CircleEraserViewManager(currentSlide, eraserSettings);
        }

        private CircleEraserViewManager CircleEraserViewManager => _circleEraserViewManager;
        
        #region 范围读查测效果相关的实现

        /// <summary>
        /// 圆形橡皮擦测试器类型的实现
        /// </summary>
        private CircleErasingTester CircleErasingTester => _circleErasingTester;

        protected override IErasingTester ErasingTester => CircleErasingTester;

        #endregion

        #region 其他方法的重写

        /// <summary>
        /// 安排一个表示橡皮擦的视图
        /// </summary>
        /// <param name="eraserTouchEventArgs"></param>
        protected override void OnStartEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            // Creates the view and places it at the first touch.
            CircleEraserViewManager.AddToSlide(eraserTouchEventArgs);
        }

        protected override void OnContinueEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            CircleEraserViewManager.MoveEraserVisual(eraserTouchEventArgs);
            // The view is moved before the base handling runs; of the three overrides, only this
            // one calls its base method.
            base.OnContinueEraser(eraserTouchEventArgs);
        }

        protected override void OnFinishEraser(EraserTouchEventArgs eraserTouchEventArgs)
        {
            CircleEraserViewManager.RemoveEraserView();
        }

        #endregion
    }
}
