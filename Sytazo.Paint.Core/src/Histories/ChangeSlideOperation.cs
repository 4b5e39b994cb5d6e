/*
 * Records a move between two slides through the slide service: redo goes to the new slide and undo
 * goes back to the old one, and no slides are added or removed.
 */
namespace Sytazo.Paint.Histories
{
    public class ChangeSlideOperation : IOperation
    {
        private readonly ISlideService _slideService;
        private readonly Slide _oldSlide;
        private readonly Slide _newSlide;

        public ChangeSlideOperation(ISlideService slideService, Slide oldSlide, Slide newSlide)
        {
            _slideService = slideService;
            _oldSlide = oldSlide;
            _newSlide = newSlide;
        }

        public void Redo()
        {
            _slideService.GoToSlide(_newSlide);
        }

        public void Undo()
        {
            _slideService.GoToSlide(_oldSlide);
        }
    }
}
