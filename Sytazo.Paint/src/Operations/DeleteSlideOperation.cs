/*
 * Obsolete single-slide deletion step that keeps slide references and replays the change through
 * ISlideService. Its behaviour splits on whether the document held exactly one slide before the
 * delete. In that case a replacement slide stands in, so the document is not left without a slide.
 * Otherwise the deleted slide is removed and later reinserted at its recorded index.
 */
using System;
using System.ComponentModel;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 操作表示从文档中删除当前幻灯片，表示用户删除了指定的幻灯片。
    /// </summary>
    [Obsolete("请使用DeleteSlidesOperation")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DeleteSlideOperation : SlideOperationBase
    {
        /// <summary>
        /// 用于操作柔性板演文档
        /// </summary>
        private readonly ISlideService slideService;

        /// <summary>
        /// 被删除的 Slide。
        /// </summary>
        private readonly Slide deletedSlide;

        /// <summary>
        /// 删除 Slide 之前的当前正在显示的 Slide。
        /// </summary>
        private readonly Slide slideBeforeOperation;

        /// <summary>
        /// 用作无参撤销操作的 Slide。
        /// </summary>
        private readonly Slide slideAfterOperation;

        /// <summary>
        /// 被删除 Slide 的在被删除之前的位置索引。
        /// </summary>
        private readonly int deletedSlideIndex;
        /// <summary>
        /// 删除前，slide 的数量。
        /// </summary>
        private readonly int slideCountBeforeOperation;

        /// <summary>
        /// 初始化 <see cref="DeleteSlideOperation"/> 类的新实例。
        /// </summary>
        /// <param name="slideService">slideService</param>
        /// <param name="deletedSlide">删除的幻灯片</param>
        /// <param name="deletedSlideIndex">删除的幻灯片的序号</param>
        /// <param name="slideBeforeOperation">操作前的幻灯片</param>
        /// <param name="slideAfterOperation">操作后的幻灯片</param>
        /// <param name="slideCountBeforeOperation">操作前的幻灯片数目</param>
        public DeleteSlideOperation(ISlideService slideService, Slide deletedSlide, int deletedSlideIndex, Slide slideBeforeOperation, Slide slideAfterOperation, int slideCountBeforeOperation) : base(deletedSlide)
        {
            this.slideService = slideService;
            this.deletedSlide = deletedSlide;
            this.slideBeforeOperation = slideBeforeOperation;
            this.slideAfterOperation = slideAfterOperation;
            this.deletedSlideIndex = deletedSlideIndex;
            this.slideCountBeforeOperation = slideCountBeforeOperation;
        }

        /// <summary>
        /// 重复操作。
        /// </summary>
        protected override void OnRedo()
        {
            // With one slide before the delete, the replacement is inserted and shown before the
            // deletion, so the count goes 1 → 2 → 1 instead of passing through 0.
            if (slideCountBeforeOperation == 1)
            {
                this.slideService.InsertAndGoToNewSlide(this.slideAfterOperation);
                this.slideService.DeleteSlide(deletedSlide);
            }
            else
            {
                // With several slides, it first moves to the slide meant to be shown afterwards
                // and then removes the deleted one.
                this.slideService.GoToSlide(this.slideAfterOperation);
                this.slideService.DeleteSlide(deletedSlide);
            }
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        protected override void OnUndo()
        {
            // Mirrors the one-slide redo: slideBeforeOperation is inserted and shown, then the
            // replacement is removed, so the count again never reaches 0.
            if (slideCountBeforeOperation == 1)
            {
                this.slideService.InsertAndGoToNewSlide(this.slideBeforeOperation);
                this.slideService.DeleteSlide(this.slideAfterOperation);
            }
            else
            {
                // Puts the same Slide object back at the index it had, then returns to the slide
                // that was shown before the delete.
                this.slideService.InsertSlide(deletedSlide, this.deletedSlideIndex);
                this.slideService.GoToSlide(this.slideBeforeOperation);
            }
        }
    }
}
