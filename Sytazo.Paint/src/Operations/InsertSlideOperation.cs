/*
 * Inserts a slide at a fixed index as an undoable step. Undo looks the slide up, keeps it and
 * deletes it. Redo puts the kept slide back at the same index.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 操作表示将一个 <see cref="Slide"/> 插入到文档指定位置。
    /// </summary>
    public class InsertSlideOperation : SlideOperationBase
    {
        private Slide cachedNextToInsertSlide;
        /// <summary>
        /// 用于操作柔性板演文档
        /// </summary>
        private readonly ISlideService slideService;
        private readonly int targetIndex;

        /// <summary>
        /// 初始化 <see cref="InsertSlideOperation"/> 类的新实例。
        /// </summary>
        public InsertSlideOperation(ISlideService slideService, Slide slide, int index) : base(slide.Id)
        {
            this.slideService = slideService;
            this.targetIndex = index;
        }
        /// <summary>
        /// 重复操作。
        /// </summary>
        protected override void OnRedo()
        {
            // Redo uses the slide cached by an undo, so it must follow one.
            var nextToInsertSlide = cachedNextToInsertSlide;

            this.slideService.InsertSlide(nextToInsertSlide, targetIndex);

            // The cache is cleared afterwards, so the operation keeps the slide only while the
            // slide is out of the document.
            cachedNextToInsertSlide = null;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        protected override void OnUndo()
        {
            var slide = GetSlide();
            cachedNextToInsertSlide = slide;
            this.slideService.DeleteSlide(slide);
        }
    }
}
