/*
 * Records a move from one slide to another. Redo goes to the new slide and undo goes back to the
 * old one, each resolving the slide by id on the board.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    public class ChangeSlideOperation : SlideOperationBase
    {
        private readonly ISlideService slideService;
        private readonly string oldSlideId;
        private readonly string newSlideId;

        public ChangeSlideOperation(ISlideService slideService, Slide oldSlide, Slide newSlide) : base(newSlide)
        {
            this.slideService = slideService;
            this.oldSlideId = oldSlide.Id;
            this.newSlideId = newSlide.Id;
            // SlideId is reassigned after the base constructor so it names the slide now shown;
            // redo and undo keep it in step.
            this.SlideId = newSlide.Id;
        }

        protected override void OnRedo()
        {
            var slide = GetBoard().GetSlideById(this.newSlideId);
            slideService.GoToSlide(slide);
            this.SlideId = this.newSlideId;
        }

        protected override void OnUndo()
        {
            var slide = GetBoard().GetSlideById(this.oldSlideId);
            slideService.GoToSlide(slide);
            this.SlideId = this.oldSlideId;
        }
    }
}
