/*
 * Records a slide navigation for undo: Redo goes to the new slide and Undo goes back to the old
 * one through the slide service, leaving the slides themselves unchanged.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Operations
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
