/*
 * Deletes a set of slides as one undoable step through ISlideService, keeping each slide with its
 * original index. An optional fill slide is inserted before the deletion on redo. On undo it is
 * removed only after the slides are restored, so the two steps unwind in reverse order.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Operations
{
    public class DeleteSlidesOperation : SlidesOperationBase
    {
        private readonly IReadOnlyList<DeleteSlideInfo> deleteSlideList;
        private readonly DeleteSlideInfo fillSlide;
        private readonly ISlideService slideService;

        public DeleteSlidesOperation(Board board, ISlideService slideService, List<DeleteSlideInfo> deleteSlideList, Slide fillSlide = null) : base(deleteSlideList.Select(temp => temp.Slide.Id).ToArray(), board)
        {
            this.slideService = slideService;
            // Sorts the caller's list in place by ascending original index. Inserted one at a time
            // in this order, the indexes line up: deleting 1 and 3 from A B C D E leaves A C E,
            // then B at 1 and D at 3 rebuild A B C D E.
            deleteSlideList.Sort(new DeleteSlideInfoComparer());
            this.deleteSlideList = deleteSlideList;
            if (fillSlide != null)
            {
                this.fillSlide = new DeleteSlideInfo(0, fillSlide);
            }
        }

        public IReadOnlyList<DeleteSlideInfo> DeleteSlideList => deleteSlideList;

        private DeleteSlideInfo FillSlide => fillSlide;

        protected override void OnRedo()
        {
            if (FillSlide != null)
            {
                slideService.InsertSlide(FillSlide.Slide);
            }
            this.slideService.DeleteSlides(DeleteSlideList.Select(temp => temp.Slide).ToList());
        }

        protected override void OnUndo()
        {
            var indexes = DeleteSlideList.Select(temp => temp.Index);
            var deleteSlides = DeleteSlideList.Select(temp => temp.Slide);
            // Slides and indexes go in as two parallel lists, both in the sorted order.
            slideService.InsertSlides(deleteSlides.ToList(), indexes.ToList());

            if (FillSlide != null)
            {
                slideService.DeleteSlide(FillSlide.Slide);
            }
        }

        private class DeleteSlideInfoComparer : IComparer<DeleteSlideInfo>
        {
            public int Compare(DeleteSlideInfo x, DeleteSlideInfo y)
            {
                return x.Index.CompareTo(y.Index);
            }
        }
    }

    /// <summary>
    /// Pairs a deleted slide with its index before deletion. The slide's id is read in the
    /// constructor, so the slide must not be null.
    /// </summary>
    public class DeleteSlideInfo
    {
        private readonly int slideIndex;
        private Slide slide;
        private readonly string slideId;

        public DeleteSlideInfo(int index, Slide slide)
        {
            this.slideIndex = index;
            Slide = slide;
            this.slideId = slide.Id;
        }

        public int Index => slideIndex;

        private string SlideId => slideId;

        public Slide Slide
        {
            get => slide;
            set => slide = value;
        }
    }
}
