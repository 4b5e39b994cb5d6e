/*
 * Internal board operation that names one slide by id and returns it through GetSlide.
 */
namespace Sytazo.Paint.Framework.Operations
{
    interface ISlideOperationBase : IInjectBoardOperation
    {
        public string SlideId { get; }

        Slide GetSlide();
    }
}
