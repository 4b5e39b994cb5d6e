/*
 * Finds the adorner layers above a slide's Canvas and above the slide itself, for attaching
 * adorners at either level.
 */
using System.Windows.Documents;

namespace Sytazo.Paint.Framework
{
    public static class SlideTreeExtensions
    {
        #region 获取容器（Canvas层，Slide 层）
        public static AdornerLayer GetInnerLayer(this Slide slide)
            => AdornerLayer.GetAdornerLayer(slide.Canvas);
        public static AdornerLayer GetOuterLayer(this Slide slide)
            => AdornerLayer.GetAdornerLayer(slide);
        #endregion
    }
}
