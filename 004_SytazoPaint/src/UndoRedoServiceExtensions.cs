/*
 * Wraps board actions so that each is executed first and then recorded in service.UndoRedo as an
 * operation. The actions are adding and removing elements, inserting and deleting slides, and
 * navigating between slides. Slide state needed for undo, such as the current slide and index, is
 * read before the action and again after it. RemoveElementsAndReturnOperation is the one helper
 * that hands its operation back to the caller instead of inserting it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint
{
    public static class UndoRedoServiceExtensions
    {
        public static void AddElementSmartly([NotNull] this IBoardService service, [NotNull] Element element, bool isAutoSelectEnabled = true, bool isAutoFocused = true)
        {
            if (service == null)
            {
                // A null service throws NullReferenceException and a null element
                // ArgumentNullException, before anything changes.
                throw new System.NullReferenceException("service");
            }
            if (element == null)
            {
                throw new System.ArgumentNullException(nameof(element));
            }
            // Order matters: the element is added before it is selected, and the operation is
            // inserted last, after the change has been made.
            service.AddElement(element);
            if (isAutoSelectEnabled)
            {
                service.CurrentSlide.Select(element);
            }
            if (isAutoFocused)
            {
                service.CurrentSlide.Focus();
            }
            service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, element));
        } 

        public static void AddElementCenterRandomSmartly([NotNull] this IBoardService service, [NotNull] Element element, bool isAutoSelectEnabled = true, bool isAutoFocus = true)
        {
            if (service == null)
            {
                throw new System.NullReferenceException("service");
            }
            if (element == null)
            {
                throw new System.ArgumentNullException(nameof(element));
            }
            Slide slide = service.CurrentSlide;
            // One value from -10 to 4 is applied to both X and Y.
            var random = new System.Random((int)System.DateTime.Now.Ticks).Next(-10, 5);
            RoutedEventHandler loadedEvent = null;
            loadedEvent =
                (ss, e) =>
                {
                    // Placement waits for Loaded because ActualWidth and ActualHeight are known
                    // only after layout; for a 1280x720 slide, a 200x100 element and offset 2, the
                    // location is (542,312).
                    element.Location =
                        new Point(random + (slide.Width - element.ActualWidth) / 2,
                            random + (slide.Height - element.ActualHeight) / 2);

                    if (isAutoSelectEnabled)
                    {
                        slide.Select(element);
                    }
                    // The handler detaches itself so it runs once. The undo entry is inserted only
                    // when Loaded fires, and it uses the current slide at that moment, while
                    // placement uses the slide captured at call time.
                    element.Loaded -= loadedEvent;
                    service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, element));

                };
            element.Loaded += loadedEvent;
            service.AddElement(element);
            if (isAutoFocus)
            {
                service.CurrentSlide.Focus();
            }
        }


        public static void AddElementsSmartly([NotNull] this IBoardService service, [NotNull] IEnumerable<Element> elements, bool isAutoSelectEnabled = true)
        {
            if (service == null)
            {
                throw new System.NullReferenceException("service");
            }
            if (elements == null)
            {
                throw new System.ArgumentNullException(nameof(elements));
            }
            // The input is materialized once so the check, add, select and operation all see the
            // same elements; an empty input returns with no effect.
            IEnumerable<Element> arrayOfElements = elements as Element[] ?? elements.ToArray();
            if (!arrayOfElements.Any())
            {
                return;
            }
            service.AddElements(arrayOfElements);
            if (isAutoSelectEnabled)
            {
                service.CurrentSlide.Select(arrayOfElements);
            }
            // Unlike the single-element overload, focus is not optional here.
            service.CurrentSlide.Focus();
            service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, arrayOfElements));
        }

        public static void RemoveElementSmartly([NotNull] this IBoardService service, [NotNull] Element element)
        {
            if (service == null)
            {
                throw new System.NullReferenceException("service");
            }
            if (element == null)
            {
                throw new System.ArgumentNullException(nameof(element));
            }
            service.RemoveElement(element);
            // The element is removed first, then recorded against service.CurrentSlide.
            service.UndoRedo.Insert(new RemoveElementsOperation(service.CurrentSlide, element));
        }
         
        public static void RemoveElementsSmartly([NotNull] this IBoardService service, [NotNull] IEnumerable<Element> elements)
        {
            if (service == null)
            {
                throw new System.NullReferenceException("service");
            }
            if (elements == null)
            {
                throw new System.ArgumentNullException(nameof(elements));
            }
            var arrayElements = elements as Element[] ?? elements.ToArray();
            if (!arrayElements.Any())
            {
                return;
            }
            service.RemoveElements(arrayElements);
            service.UndoRedo.Insert(new RemoveElementsOperation(service.CurrentSlide, arrayElements));
        }

        /// <summary>
        /// The elements are removed, but nothing enters the undo history; the caller receives the
        /// operation, or null for empty input, to insert or combine.
        /// </summary>
        public static IOperation RemoveElementsAndReturnOperation([NotNull] this IBoardService service, [NotNull] IEnumerable<Element> elements)
        {
            if (service == null)
            {
                throw new System.NullReferenceException("service");
            }
            if (elements == null)
            {
                throw new System.ArgumentNullException(nameof(elements));
            }
            var arrayElements = elements as Element[] ?? elements.ToArray();
            if (!arrayElements.Any())
            {
                return null;
            }
            service.RemoveElements(arrayElements);
            return new RemoveElementsOperation(service.CurrentSlide, arrayElements);
        }


        public static void InsertAndGoToNewSlideSmartly([NotNull] this IBoardService service, [NotNull] Slide slide)
        {
            Slide currentSlide = service.CurrentSlide;

            // Execute Operation
            service.InsertAndGoToNewSlide(slide); 

            // CurrentSlideIndex is read after the navigation, so it is the new slide's index;
            // currentSlide was captured before it, giving ChangeSlideOperation the slide to return
            // to.
            var addAndGoToOperation = new CombinationOperation(
                new InsertSlideOperation(service, slide, service.CurrentSlideIndex),
                new ChangeSlideOperation(service, currentSlide, slide));
            service.UndoRedo.Insert(addAndGoToOperation);
        }


        public static void InsertAtNextPositionAndGoToNewSlideSmartly([NotNull] this IBoardService service, [NotNull] Slide slide)
        {
            Slide currentSlide = service.CurrentSlide;
            var index = service.CurrentSlideIndex;

            // Execute Operation
            ((ISlideService)service).InsertSlide(slide, index + 1);
            ((ISlideService)service).GoToSlide(slide);

            var addAndGoToOperation = new CombinationOperation(new InsertSlideOperation(service, slide, service.CurrentSlideIndex), new ChangeSlideOperation(service, currentSlide, slide));
            service.UndoRedo.Insert(addAndGoToOperation);
        }




        public static void InsertAndGoToNewSlideSmartly([NotNull] this IBoardService service, [NotNull] Slide slide, int index)
        {
            Slide currentSlide = service.CurrentSlide;

            ((ISlideService)service).InsertSlide(slide, index);
            ((ISlideService)service).GoToSlide(slide);

            // Same as the overload without an index, but the slide goes to the given position.
            var addAndGoToOperation = new CombinationOperation(
                new InsertSlideOperation(service, slide, service.CurrentSlideIndex),
                new ChangeSlideOperation(service, currentSlide, slide));
            service.UndoRedo.Insert(addAndGoToOperation);
        }

        public static void DeleteSlideSmartly([NotNull] this IBoardService service, [NotNull] Slide slide)
        {
            // Count, current slide and index are read before deleting, and service.CurrentSlide
            // after, so the operation holds both the old and the resulting state; a slide not in
            // Slides gives index -1.
            var count = service.SlideCount;
            var currentSlide = service.CurrentSlide;
            var index = service.Slides.IndexOf(slide);
            service.DeleteSlide(slide);                  // Execute the action
            var deleteOperation = new DeleteSlideOperation(service, slide, index, currentSlide, service.CurrentSlide, count);
            service.UndoRedo.Insert(deleteOperation);
        }

        public static void GoToNextSlideSmartly([NotNull] this IBoardService service)
        {
            ChangeSlide(service, service.GoToNextSlide);
        }

        public static void GoToPreviousSlideSmartly([NotNull] this IBoardService service)
        {
            ChangeSlide(service, service.GoToPreviousSlide);
        }

        public static void GoToSlideSmartly([NotNull] this IBoardService service, [NotNull] Slide slide)
        {
            ChangeSlide(service, () =>((ISlideService)service).GoToSlide(slide));
        }

        public static void GoToSlideSmartly([NotNull] this IBoardService service, int index)
        {
            ChangeSlide(service, () =>((ISlideService)service).GoToSlide(index));
        }

        /// <summary>
        /// Shared by the navigation helpers: records the current slide, runs act, and inserts a
        /// ChangeSlideOperation from the old slide to the now-current one, even when act left the
        /// slide unchanged.
        /// </summary>
        private static void ChangeSlide([NotNull] IBoardService service, [NotNull] System.Action act)
        {
            var oldSlide = service.CurrentSlide;
            act();  
            var preOperation = new ChangeSlideOperation(service, oldSlide, service.CurrentSlide);
            service.UndoRedo.Insert(preOperation);
        }
    }
}
