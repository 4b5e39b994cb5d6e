/*
 * Slide helpers that compute a view rectangle matching a page's aspect ratio, raise
 * Slide.ElementsChangedEvent with in-progress or final element deltas, and remove inks. The
 * single-item and Element overloads wrap their argument in an array and call the delta overloads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks;
using CodeContract = System.Diagnostics.Contracts.Contract;

namespace Sytazo.Paint
{
    public static class SlideExtensions
    {
        #region GetAerialBounds

        public static Rect GetAerialBounds([NotNull] this Slide slide, Size pageSize)
        {
            var viewRect = new Rect(new Size(slide.Width, slide.Height));
            // Uses the whole slide area with no margin.
            return GetAerialBounds(slide, viewRect, pageSize, 0);
        }

        public static Rect GetAerialBounds([NotNull] this Slide slide, Rect viewBounds,Size pageSize,double margin)
        {
            if (Equals(viewBounds, Rect.Empty))
            {
                return Rect.Empty;
            }

            // When the view is relatively wider than the page, the width is kept (plus margin) and
            // the height grows, centered; otherwise the reverse. For view (0,0,200,100), page
            // 100x100 and margin 10: the width inflates by 10/80*200=25 each side to 250, the
            // height becomes 250 and Y moves by -75, giving (-25,-75,250,250).
            if (viewBounds.Width / viewBounds.Height > pageSize.Width / pageSize.Height)
            {
                // The margin is scaled so that, once the result is fitted to the page, it takes up
                // margin units of the page on each side.
                viewBounds.Inflate((margin / (pageSize.Width - margin * 2)) * viewBounds.Width, 0);
                var height = viewBounds.Width * pageSize.Height / pageSize.Width;
                viewBounds.Y -= ((height - viewBounds.Height) / 2);
                viewBounds.Height = height;
            }
            else
            {
                viewBounds.Inflate(0, (margin / (pageSize.Height - margin * 2)) * viewBounds.Height);

                var width = viewBounds.Height * pageSize.Width / pageSize.Height;
                viewBounds.X -= ((width - viewBounds.Width) / 2);
                viewBounds.Width = width;
            }
            return viewBounds;  
        }
        #endregion

        #region RaiseElementChangedEvent

        public static void RaiseElementChangedEventInProgress(this Slide slide, [NotNull] IEnumerable<ElementDelta> deltas)
        {
            // false marks the change as still in progress; the Finally overloads pass true.
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(
                Slide.ElementsChangedEvent,
                deltas.ToArray(), false));
        }



        public static void RaiseElementChangedEventFinally(this Slide slide, [NotNull] IEnumerable<ElementDelta> deltas)
        {
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(
                Slide.ElementsChangedEvent,
                deltas.ToArray(), true));
        }



        public static void RaiseElementChangedEventFinally(this Slide slide, [NotNull] IEnumerable<Element> elements)
        {
            slide.RaiseEvent(new RoutedElementsChangedEventArgs(
                Slide.ElementsChangedEvent,
                elements.Select(x => 
                {
                    // The same save info is used as both old and new state, so the delta records
                    // the element's current state on both sides.
                    var saveInfo = x.GetElementSaveInfo();
                    return new ElementDelta(x, saveInfo, saveInfo); 
                }).ToArray(), true));
        }

        public static void RaiseElementChangedEventInProgress(this Slide slide, ElementDelta delta)
        {
            slide.RaiseElementChangedEventInProgress(new[] { delta });
        }



        public static void RaiseElementChangedEventFinally(this Slide slide, ElementDelta delta)
        {
            slide.RaiseElementChangedEventFinally(new[] { delta });
        }



        public static void RaiseElementChangedEventFinally(this Slide slide, Element element)
        {
            slide.RaiseElementChangedEventFinally(new[] { element });
        }

        #endregion
        public static void RemoveAllInks(this Slide slide)
        {
            // Every element of type Ink is passed to Remove.
            slide.Remove(slide.Elements.OfType<Ink>());
        }
    }
}
