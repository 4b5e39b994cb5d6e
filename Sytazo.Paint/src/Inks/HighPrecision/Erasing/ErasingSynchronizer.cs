/*
 * Collects what one erasing input removes from a slide, for every eraser handler that shares it.
 * Inks that implement IErasableInk and are erasable have their strokes cut in a temporary
 * container while erasing, and FinishEraseInks later swaps each of them for new elements built
 * from what is left. Other IInk elements are hidden when the eraser touches their bounds, and
 * FinishEraseElements removes them together. Both finish methods return the undo operations and
 * empty their lists, and Reset drops the lists without touching the slide.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 一次擦除输入里各橡皮擦共用的擦除结果。
    /// 可分段擦除的笔迹在擦除中只显示剩下的部分，结束时换成剩下的各段；
    /// 其它笔迹只要被擦到就整个移除
    /// </summary>
    public class ErasingSynchronizer
    {
        private readonly Slide _slide;
        /// <summary>
        /// Inks put into erasing state during this input, each listed once, in the order they were
        /// first hit.
        /// </summary>
        private readonly List<IErasableInk> _erasingInks = new List<IErasableInk>();
        /// <summary>
        /// Whole elements hidden so far. The Contains check in Erase keeps an element from being
        /// tested or listed again when several erasers or moves reach it.
        /// </summary>
        private readonly List<Element> _erasedElements = new List<Element>();

        public ErasingSynchronizer(Slide slide)
        {
            _slide = slide;
        }

        public void Reset()
        {
            _erasingInks.Clear();
            _erasedElements.Clear();
        }

        internal void Erase(Element element, IErasingTester erasingTester)
        {
            // An IErasableInk that is not erasable also returns here, so it is never hidden or
            // removed as a whole element.
            if (element is IErasableInk erasableInk)
            {
                if (erasableInk.IsErasable)
                {
                    EraseInk(erasableInk, erasingTester);
                }

                return;
            }

            // Only elements still under the slide that have a slide-to-element transform are
            // tested.
            if (element is IInk && !_erasedElements.Contains(element) && _slide.IsAncestorOf(element)
                && _slide.TransformToDescendant(element) is Transform slideToElement)
            {
                // The element's own rectangle at its origin stands for its shape, so any touch
                // inside its bounds counts; slideToElement moves the eraser geometry into element
                // coordinates.
                var geometry = new RectangleGeometry(new Rect(element.RenderSize));
                if (erasingTester.EraseTest(geometry, slideToElement).Item1)
                {
                    // Hiding instead of removing leaves the slide's element list unchanged until
                    // FinishEraseElements.
                    element.Visibility = Visibility.Hidden;
                    _erasedElements.Add(element);
                }
            }
        }

        /// <summary>
        /// 移除被擦到的不可分段的笔迹，返回对应的撤销操作
        /// </summary>
        public IEnumerable<IOperation> FinishEraseElements()
        {
            var operations = new List<IOperation>();
            if (_erasedElements.Count > 0)
            {
                var elements = _erasedElements.ToList();
                // All hidden elements go in one call and one RemoveElementsOperation, so one undo
                // brings them all back.
                _slide.Remove(elements);
                foreach (Element element in elements)
                {
                    // Undo brings the element back visible.
                    element.Visibility = Visibility.Visible;
                }

                operations.Add(new RemoveElementsOperation(_slide, elements));
            }

            _erasedElements.Clear();
            return operations;
        }

        /// <summary>
        /// 把擦过的笔迹换成剩下的各段，返回对应的撤销操作
        /// </summary>
        public IEnumerable<IOperation> FinishEraseInks()
        {
            var operations = new List<IOperation>();
            foreach (IErasableInk ink in _erasingInks)
            {
                // Pieces are taken before OnErasingCompleted is called. An ink whose every point
                // was erased yields no pieces and is only removed.
                List<Element> pieces = ink.CreateNewInkOnErased().ToList();
                ink.OnErasingCompleted();
                var element = (Element) ink;
                _slide.Remove(element);
                // For each ink, the remove operation comes before the add of its pieces.
                operations.Add(new RemoveElementsOperation(_slide, new[] { element }));
                if (pieces.Count > 0)
                {
                    _slide.Add(pieces);
                    operations.Add(new AddElementsOperation(_slide, pieces));
                }
            }

            _erasingInks.Clear();
            return operations;
        }

        private void EraseInk(IErasableInk ink, IErasingTester erasingTester)
        {
            // On the first hit, the ink's single InnerStroke is tested; once erasing, the strokes
            // left from earlier moves are tested again. ToList copies them because the container
            // is cleared below.
            IEnumerable<Stroke> strokes = ink.IsErasing ? ink.TempInkContainer.ToList() : new[] { ink.InnerStroke };
            var remaining = new List<Stroke>();
            bool erased = false;
            foreach (Stroke stroke in strokes)
            {
                (bool isErased, IEnumerable<Stroke> pieces) = erasingTester.EraseTest(stroke);
                if (isErased)
                {
                    erased = true;
                    // A hit stroke is replaced by its pieces, which may be none when all its
                    // points fell inside the eraser.
                    remaining.AddRange(pieces);
                }
                else
                {
                    remaining.Add(stroke);
                }
            }

            if (!erased)
            {
                // A miss leaves the ink untouched and out of the erasing list.
                return;
            }

            if (!ink.IsErasing)
            {
                ink.OnErasingStarted();
                _erasingInks.Add(ink);
            }

            ink.TempInkContainer.Clear();
            foreach (Stroke stroke in remaining)
            {
                ink.TempInkContainer.Add(stroke);
            }

            ((UIElement) ink).InvalidateVisual();
        }
    }
}
