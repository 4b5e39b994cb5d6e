/*
 * Undoable deletion and insertion of slides through the slide service. A deletion keeps the slides
 * shown before and after it, the slide's index and the slide count, so Undo can put the slide back
 * and navigate as before.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Operations
{
    public class DeleteSlideOperation : IOperation
    {
        private readonly ISlideService _slideService;
        private readonly Slide _deletedSlide;
        private readonly Slide _slideBeforeOperation;
        private readonly Slide _slideAfterOperation;
        private readonly int _deletedSlideIndex;
        private readonly int _slideCountBeforeOperation;

        public DeleteSlideOperation(ISlideService slideService, Slide deletedSlide, int deletedSlideIndex,
            Slide slideBeforeOperation, Slide slideAfterOperation, int slideCountBeforeOperation)
        {
            _slideService = slideService;
            _deletedSlide = deletedSlide;
            _slideBeforeOperation = slideBeforeOperation;
            _slideAfterOperation = slideAfterOperation;
            _deletedSlideIndex = deletedSlideIndex;
            _slideCountBeforeOperation = slideCountBeforeOperation;
        }

        public void Redo()
        {
            // When the deck had one slide, the replacement slide is inserted and shown before the
            // deletion, so a slide remains shown once the only one is removed.
            if (_slideCountBeforeOperation == 1)
            {
                _slideService.InsertAndGoToNewSlide(_slideAfterOperation);
                _slideService.DeleteSlide(_deletedSlide);
            }
            else
            {
                _slideService.GoToSlide(_slideAfterOperation);
                _slideService.DeleteSlide(_deletedSlide);

            }
        }

        public void Undo()
        {
            // In the single-slide case, Undo inserts the earlier slide again and deletes the
            // replacement that Redo added.
            if (_slideCountBeforeOperation == 1)
            {
                _slideService.InsertAndGoToNewSlide(_slideBeforeOperation);
                _slideService.DeleteSlide(_slideAfterOperation);
            }
            else
            {
                // Reinserts the slide at its recorded index first, so it exists before navigating
                // to the slide that was shown before the deletion.
                _slideService.InsertSlide(_deletedSlide, _deletedSlideIndex);
                _slideService.GoToSlide(_slideBeforeOperation);
            }
        }
    }

    public class InsertSlideOperation : IOperation
    {
        private readonly ISlideService _slideService;
        private readonly Slide _slide;
        private readonly int _index;

        public InsertSlideOperation(ISlideService slideService, Slide slide, int index)
        {
            _slideService = slideService;
            _slide = slide;
            _index = index;
        }

        /// <summary>
        /// Redo inserts at the stored index; Undo removes the same slide instance wherever it now
        /// is.
        /// </summary>
        public void Redo()
        {
            _slideService.InsertSlide(_slide, _index);
        }

        public void Undo()
        {
            _slideService.DeleteSlide(_slide);
        }
    }
}
