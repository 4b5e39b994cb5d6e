/*
 * Swaps a slide's BackgroundInfo between its value before and after a change. Redo assigns the new
 * value and undo the old one, on the slide resolved by GetSlide each time.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 表示背景色彩改变的操作。<see cref="Slide.BackgroundInfo"/>
    /// </summary>
    public class SlideBackgroundInfoDeltaOperation : SlideOperationBase
    {
        /// <summary>
        /// Stored as given; the same objects are reassigned on every undo and redo.
        /// </summary>
        private readonly ISlideBackgroundInfo oldBackground;
        private readonly ISlideBackgroundInfo newBackground;

        public SlideBackgroundInfoDeltaOperation([NotNull] Slide slide, ISlideBackgroundInfo oldBackground,
            ISlideBackgroundInfo newBackground) : base(slide)
        {
            this.oldBackground = oldBackground;
            this.newBackground = newBackground;
        }

        protected override void OnRedo()
        {
            GetSlide().BackgroundInfo = newBackground;
        }

        protected override void OnUndo()
        {
            GetSlide().BackgroundInfo = oldBackground;
        }
    }
}
