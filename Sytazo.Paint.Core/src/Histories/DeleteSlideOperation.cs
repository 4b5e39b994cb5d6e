/*
 * Records the deletion of a slide, with the slides shown before and after it and the deleted
 * slide's index, so undo can put it back where it was. When the deleted slide was the only one,
 * the after-slide is a replacement: redo inserts and shows it before deleting, and undo restores
 * the before-slide and deletes the replacement.
 */
namespace Sytazo.Paint.Histories
{
    public class DeleteSlideOperation : IOperation
    {
        private readonly ISlideService _slideService;
        private readonly Slide _deletedSlide;

        private readonly Slide _slideBeforeOperation;
        private readonly Slide _slideAfterOperation;

        private readonly int _deletedSlideIndex;
        /// <summary>
        /// Decides the branch in both directions: 1 selects the replacement path, any other count
        /// the plain delete and re-insert.
        /// </summary>
        private readonly int _slideCountBeforeOperation;
        public DeleteSlideOperation(ISlideService slideService, Slide deletedSlide, int deletedSlideIndex, Slide slideBeforeOperation, Slide slideAfterOperation, int slideCountBeforeOperation)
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
            // Only slide: the replacement is inserted and shown first, so another slide exists
            // when the deleted one goes.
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
            if (_slideCountBeforeOperation == 1)
            {
                _slideService.InsertAndGoToNewSlide(_slideBeforeOperation);
                _slideService.DeleteSlide(_slideAfterOperation);
            }
            else
            {
                // Put back at its recorded index first, so the before-slide is in the deck when it
                // is shown.
                _slideService.InsertSlide(_deletedSlide, _deletedSlideIndex);
                _slideService.GoToSlide(_slideBeforeOperation);
            }
           
        }
    }
}
