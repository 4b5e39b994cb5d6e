/*
 * Manages a SlideCollection. Slides can be inserted, optionally at a given index, deleted or found
 * by string id. Navigation goes to the next or previous slide, or to one given by index or
 * instance. InsertAndGoToNewSlide combines inserting a slide with moving to it.
 */
namespace Sytazo.Paint
{
    public interface ISlideService
    {
        /// <summary>
        /// 在幻灯片集合的尾部插入一个幻灯片。
        /// </summary>
        /// <remarks>插入幻灯片并没有改变当前幻灯片的状态。</remarks>
        void InsertSlide(Slide slide);

        /// <summary>
        /// 在幻灯片集合的指定位置插入一个幻灯片。
        /// </summary>
        void InsertSlide(Slide slide, int index);

        void DeleteSlide(Slide slide);
        void GoToNextSlide();
        void GoToPreviousSlide();
        void GoToSlide(int slideIndex);
        void GoToSlide(Slide slide);
        void InsertAndGoToNewSlide(Slide slide);
        Slide GetSlideById(string slideId);

        SlideCollection Slides { get; }
    }
}
