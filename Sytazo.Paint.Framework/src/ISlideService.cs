using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Slides are addressed by instance, by index or by id. The overloads that take a list of
    /// indexes place or remove one slide per index, so the slide list and the index list should
    /// line up one to one. InsertSlide without an index uses the current position, and
    /// InsertAndGoToNewSlide also switches to the inserted slide. SortSlides takes a list of
    /// indexes, not slides.
    /// </summary>
    public interface ISlideService
    {
        /// <summary>
        /// 插入多张幻灯片
        /// </summary>
        /// <param name="slides"></param>
        void InsertSlides(List<Slide> slides);

        /// <summary>
        /// 从指定索引位置插入
        /// </summary>
        /// <param name="slides"></param>
        /// <param name="startIndex"></param>
        void InsertSlides(List<Slide> slides, int startIndex);

        /// <summary>
        /// 指定幻灯片列表的位置
        /// </summary>
        /// <param name="slides"></param>
        /// <param name="indexes"></param>
        void InsertSlides(List<Slide> slides, List<int> indexes);

        /// <summary>
        /// 在当前位置插入一张幻灯片
        /// </summary>
        /// <param name="slide"></param>
        void InsertSlide(Slide slide);

        /// <summary>
        /// 在指定位置插入一张幻灯片
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="index"></param>
        void InsertSlide(Slide slide, int index);

        /// <summary>
        /// 插入一张幻灯片并切换到这张幻灯片
        /// </summary>
        /// <param name="slide"></param>
        void InsertAndGoToNewSlide(Slide slide);

        /// <summary>
        /// 删除一张幻灯片
        /// </summary>
        /// <param name="slide"></param>
        void DeleteSlide(Slide slide);

        /// <summary>
        /// 删除多张幻灯片
        /// </summary>
        /// <param name="slides"></param>
        void DeleteSlides(List<Slide> slides);

        /// <summary>
        /// 删除指定索引位置的幻灯片
        /// </summary>
        /// <param name="indexes"></param>
        void DeleteSlidesAt(List<int> indexes);

        /// <summary>
        /// 执行“下一张”的行为
        /// </summary>
        void GoToNextSlide();

        /// <summary>
        /// 执行“上一张”的行为
        /// </summary>
        void GoToPreviousSlide();

        /// <summary>
        /// 跳转到指定位置的幻灯片
        /// </summary>
        /// <param name="slideIndex"></param>
        void GoToSlide(int slideIndex);

        /// <summary>
        /// 跳转到指定
        /// </summary>
        /// <param name="slide"></param>
        void GoToSlide(Slide slide);

        /// <summary>
        /// 根据ID查找幻灯片
        /// </summary>
        /// <param name="slideId"></param>
        /// <returns></returns>
        Slide GetSlideById(string slideId);

        /// <summary>
        /// 白板所有幻灯片
        /// </summary>
        SlideCollection Slides { get; }

        /// <summary>
        /// 幻灯片排序
        /// </summary>
        /// <param name="sortList"></param>
        void SortSlides(IList<int> sortList);
    }
}
