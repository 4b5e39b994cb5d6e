/*
 * Records the insertion of a slide at an index. Redo inserts the slide there through the slide
 * service, and undo deletes that same slide instance.
 */
namespace Sytazo.Paint.Histories
{
    public class InsertSlideOperation : IOperation
    {
        private readonly ISlideService _slideService;
        private readonly Slide _slide;
        /// <summary>
        /// Used only by Redo; Undo finds the slide by its instance, not by position.
        /// </summary>
        private readonly int _index;
        public InsertSlideOperation(ISlideService slideService, Slide slide, int index)
        {
            _slideService = slideService;
            _slide = slide;
            _index = index;
        }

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
