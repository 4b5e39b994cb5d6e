/*
 * Slide operations: insert one or several slides, optionally at a start index or at per-slide
 * indexes, then optionally go to the new slide; delete slides by reference or by index; step to
 * the next or previous slide or jump to a slide; find a slide by id; and reorder the slides.
 */
using System.Collections.Generic;
using Sytazo.Collections;

namespace Sytazo.Paint
{
    public interface ISlideService
    {
        void InsertSlides(List<Slide> slides);
        void InsertSlides(List<Slide> slides, int startIndex);
        void InsertSlides(List<Slide> slides, List<int> indexs);
        void InsertSlide(Slide slide);
        void InsertSlide(Slide slide, int index);
        void InsertAndGoToNewSlide(Slide slide);

        void DeleteSlide(Slide slide);
        void DeleteSlides(List<Slide> slides);
        void DeleteSlidesAt(List<int> indexs);

        void GoToNextSlide();
        void GoToPreviousSlide();
        void GoToSlide(int slideIndex);
        void GoToSlide(Slide slide);
        Slide GetSlideById(string slideId);
        SlideCollection Slides { get; }
        void SortSlides(IList<int> sortList);
    }
}
