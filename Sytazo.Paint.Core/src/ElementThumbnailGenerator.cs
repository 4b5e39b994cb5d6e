/*
 * Manages the thumbnails that stand in for elements on one slide while they are being transformed,
 * and later replays the recorded transforms onto the real elements. A thumbnail can be built for a
 * single element, for a whole slide, or for a group keyed by its first element. Building one hides
 * the originals and adds the thumbnail to the slide. Each move is recorded as a delta and, when a
 * thumbnail exists, is applied to it at once. `ApplyAndClearDeltas` pushes the recorded deltas to
 * the elements, and `ClearAllSnaps` restores their opacity and removes the thumbnails. All of
 * these share state through three dictionaries keyed by the same `UIElement`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Size = System.Windows.Size;

namespace Sytazo.Paint
{
    /// <summary>
    /// 负责创建某个 Slide 上所有元素的缩略图。
    /// </summary>
    public class ElementThumbnailGenerator
    {
        /// <summary>
        /// 初始化类的新实例。
        /// </summary>
        /// <param name="slide">一个 <see cref="Slide"/> 对象。</param>
        public ElementThumbnailGenerator(Slide slide)
        {
            Slide = slide;
        }

        /// <summary>
        /// Every thumbnail is built against this slide and added to it, whatever key it is stored
        /// under.
        /// </summary>
        public Slide Slide { get; }

        /// <summary>
        /// 表示缩略图将创建的最大最大尺寸。
        /// </summary>
        public int MaxDimension { get; set; } = 1024;

        /// <summary>
        /// 表示是否强制创建整张 <see cref="Slide"/> 的缩略图，该属性为 <c>True</c> 时，表示无论是否存在不支持快照的 <see cref="IElement"/> 实例，
        /// 都会对整张 <see cref="Slide"/> 的显示情况截取快照，通常用于读取模式下的性能优化（即只在拥有该类 <see cref="Borders.OperationBorder"/> 的实例拥有 
        /// <see cref="TransformOperation.Translate"/> 操作的情况下才进行快照截取，其余时候用户看到的是一张不变的快照）。
        /// </summary>
        /// <remarks>只有当不存在不支持快照的 <see cref="IElement"/> 实例时，该属性才会有意义。</remarks>
        public bool ForceSnapForSlide { get; set; } = true;

        /// <summary>
        /// Key is the element, the slide, or a group's first element. An entry means a thumbnail is
        /// on the slide and the originals are hidden.
        /// </summary>
        private readonly Dictionary<UIElement, ElementThumbnail> _elementToSnapDictionary = new Dictionary<UIElement, ElementThumbnail>();
        /// <summary>
        /// Maps a group's first element to all its `UIElement` members. `ClearAllSnaps` uses it to
        /// restore every member's opacity, and `ApplyDeltas` uses it to move every member.
        /// </summary>
        private readonly Dictionary<UIElement, List<UIElement>> _elementGroupDictionary = new Dictionary<UIElement, List<UIElement>>();
        /// <summary>
        /// Deltas are stored per key in the order received. Only `ApplyAndClearDeltas` empties this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<UIElement, List<TransformDelta>> _elementTransformDeltaDictionary = new Dictionary<UIElement, List<TransformDelta>>();

        /// <summary>
        /// 仿 <see cref="BorderManager.CreateBorderIfNotExists(System.Windows.UIElement,Sytazo.Windows.Controls.TransformOperation)"/>。
        /// </summary>
        public void CreateSnapIfNotExists(UIElement uiElement, TransformOperation transformOperation = TransformOperation.All)
        {
            // The "if not exists" check is done inside `CreateSnap`.
            CreateSnap(uiElement, transformOperation);
        }

        /// <summary>
        /// 仿 <see cref="BorderManager.MoveBorderAndTransformAdorner(System.Windows.UIElement, Sytazo.Windows.Controls.TransformDelta)"/>。
        /// </summary>
        public void MoveSnapAndApplyTransform(UIElement uiElement, TransformDelta delta)
        {
            MoveSnap(uiElement, delta);
        }

        /// <summary>
        /// 仿 <see cref="BorderManager.CreateBorderIfNotExists(System.Windows.UIElement,Sytazo.Windows.Controls.TransformOperation)"/>。
        /// </summary>
        public void CreateSnapIfNotExists(IEnumerable<IElement> elements, TransformOperation transformOperation = TransformOperation.All)
        {
            CreateSnap(elements, transformOperation);
        }

        /// <summary>
        /// 仿 <see cref="BorderManager.MoveBorderAndTransformAdorner(System.Windows.UIElement, Sytazo.Windows.Controls.TransformDelta)"/>。
        /// </summary>
        public void MoveSnapAndApplyTransform(IEnumerable<IElement> elements, TransformDelta delta)
        {
            MoveSnap(elements, delta);
        }

        /// <summary>
        /// The group's first element is the key. Membership is refreshed before the existence
        /// check, so a later call with the same first element but different members updates the
        /// list used for restoring and replaying while keeping the existing thumbnail.
        /// </summary>
        private void CreateSnap(IEnumerable<IElement> elements, TransformOperation transformOperation = TransformOperation.All)
        {
            var elementArray = elements as IList<IElement> ?? elements.ToArray();
            var seg = (UIElement)elementArray.First();

            _elementGroupDictionary[seg] = elementArray.OfType<UIElement>().ToList();

            if (_elementToSnapDictionary.TryGetValue(seg, out var snap))
                return;

            var targetElements = elementArray.ToArray();

            if (!targetElements.Any())
                return;

            snap = new ElementThumbnail(Slide, targetElements);
            // The thumbnail takes the highest ZIndex among the members, so members at 2, 5 and 3
            // give 5. The cast throws for a member that is not a `UIElement`.
            Panel.SetZIndex(snap, targetElements.Max(s => Panel.GetZIndex((UIElement)s)));
            _elementToSnapDictionary[seg] = snap;

            // Originals are hidden while the thumbnail stands in for them.
            elementArray.OfType<UIElement>().ForEach(x => x.Opacity = 0.0);
            Slide.AddUtilities(snap);
        }

        private void CreateSnap(UIElement uiElement, TransformOperation transformOperation = TransformOperation.All)
        {
            if (_elementToSnapDictionary.TryGetValue(uiElement, out var thumbnail))
                return;

            var slide = uiElement as Slide;
            var element = uiElement as IElement;

            IElement[] targetElements;

            if (slide != null)
            {
                // With `ForceSnapForSlide` true, every unlocked element is captured. The hiding
                // step below, however, only hides snapshotable elements, so unsnapshotable ones
                // stay visible on top of their captured image.
                targetElements = slide.Elements.Where(e => !ElementProperty.GetIsLocked(e)).Where(e => ForceSnapForSlide || IsSnapshotable(e, transformOperation)).ToArray();
            }
            else if (element != null)
            {
                targetElements = new[] { element };
            }
            else
            {
                throw new ArgumentException("创建缩略图必须使用 Slide 或 Element", nameof(uiElement));
            }

            if (!targetElements.Any())
                return;

            thumbnail = new ElementThumbnail(Slide, targetElements);
            Panel.SetZIndex(thumbnail, targetElements.Max(s => Panel.GetZIndex((UIElement)s)));
            _elementToSnapDictionary[uiElement] = thumbnail;

            if (slide != null)
            {
                slide.Elements.Where(e => !ElementProperty.GetIsLocked(e) && IsSnapshotable(e, transformOperation))
                    .OfType<UIElement>().ForEach(e => e.Opacity = 0.0);
            }
            else
            {
                uiElement.Opacity = 0.0;
            }

            Slide.AddUtilities(thumbnail);
        }

        /// <summary>
        /// The delta is recorded even when no thumbnail exists for the key, so
        /// `ApplyAndClearDeltas` still replays it.
        /// </summary>
        private void MoveSnap(IEnumerable<IElement> elements, TransformDelta delta)
        {
            var elementArray = elements as IList<IElement> ?? elements.ToArray();
            var seg = (UIElement)elementArray.First();

            AppendDelta(elementArray, delta);

            if (!_elementToSnapDictionary.TryGetValue(seg, out var adorner))
                return;

            // The delta is appended after the current matrix, so a thumbnail at translate(100,50)
            // moved by translate(10,0) ends at (110,50). The same delta also goes to the
            // thumbnail's own transform, which steers its visible-part captures.
            var matrix = adorner.RenderTransform.Value;
            var matrix2 = delta.ToMatrix();

            matrix.Append(matrix2);
            adorner.RenderTransform = new MatrixTransform(matrix);
            adorner.Transform(matrix2);
        }

        private void MoveSnap(UIElement uiElement, TransformDelta delta)
        {
            AppendDelta(uiElement, delta);

            if (!_elementToSnapDictionary.TryGetValue(uiElement, out var adorner))
                return;

            var matrix = adorner.RenderTransform.Value;
            var matrix2 = delta.ToMatrix();

            matrix.Append(matrix2);
            adorner.RenderTransform = new MatrixTransform(matrix);
            adorner.Transform(matrix2);
        }

        /// <summary>
        /// A slide key restores every unlocked element, including those never hidden. Other keys
        /// restore the recorded group or else the key itself. Neither the group dictionary nor the
        /// recorded deltas are cleared here.
        /// </summary>
        public void ClearAllSnaps()
        {
            foreach (var adorner in _elementToSnapDictionary)
            {
                if (adorner.Key is Slide slide)
                {
                    slide.Elements.Where(e => !ElementProperty.GetIsLocked(e)).OfType<UIElement>().ForEach(e => e.Opacity = 1.0);
                }
                else
                {
                    // When the key has no group entry, `list` stays null and the key alone is
                    // restored. That path casts the key to `IElement`, which throws if the key is
                    // not one.
                    _elementGroupDictionary.TryGetValue(adorner.Key, out var list);

                    (list?.OfType<IElement>() ?? new[] { (IElement)adorner.Key }).OfType<UIElement>().ForEach(x => x.Opacity = 1);
                }

                Slide.RemoveUtilities(adorner.Value);
            }

            _elementToSnapDictionary.Clear();
        }

        /// <summary>
        /// Elements that do not implement `IUnsnapshotable` are always snapshotable. The others
        /// decide for themselves, per operation.
        /// </summary>
        public static bool IsSnapshotable(IElement element, TransformOperation transformOperation)
        {
            if (!(element is IUnsnapshotable unsnapshotable))
                return true;

            return unsnapshotable.IsSnapshortable(transformOperation);
        }

        /// <summary>
        /// Keyed by the first element, matching the key used by the group overloads of `CreateSnap`
        /// and `MoveSnap`.
        /// </summary>
        private void AppendDelta(IEnumerable<IElement> elements, TransformDelta delta)
        {
            var elementArray = elements as IList<IElement> ?? elements.ToArray();
            var element = (UIElement) elementArray.First();
            List<TransformDelta> deltas;

            if (!_elementTransformDeltaDictionary.TryGetValue(element, out deltas))
            {
                deltas = new List<TransformDelta>();
                _elementTransformDeltaDictionary[element] = deltas;
            }

            deltas.Add(delta);
        }

        private void AppendDelta(UIElement uiElement, TransformDelta delta)
        {
            if (!_elementTransformDeltaDictionary.TryGetValue(uiElement, out var deltas))
            {
                deltas = new List<TransformDelta>();
                _elementTransformDeltaDictionary[uiElement] = deltas;
            }

            deltas.Add(delta);
        }

        /// <summary>
        /// An `IBatchTransformable` element receives the whole delta sequence at once, for itself
        /// only. Otherwise each delta, in order, goes to `Transform` on the member array, which is
        /// the recorded group or just this element.
        /// </summary>
        private void ApplyDeltas(IElement element, IEnumerable<TransformDelta> deltas)
        {
            var targetElement = _elementGroupDictionary.TryGetValue((UIElement)element, out var list)
                ? list.OfType<IElement>().ToArray()
                : new[] { element };

            if (element is IBatchTransformable batchTransformable)
            {
                batchTransformable.Transform(deltas);
            }
            else
            {
                foreach (var delta in deltas)
                {
                    targetElement.Transform(delta);
                }
            }
        }

        /// <summary>
        /// Slide keys replay onto the unlocked elements chosen by the same filter `CreateSnap`
        /// uses, so the replayed set matches the captured one only when the same
        /// `transformOperation` is passed. Keys that are neither a slide nor an `IElement` are
        /// skipped. The dictionary is cleared afterwards, so a second call does nothing.
        /// </summary>
        public void ApplyAndClearDeltas(TransformOperation transformOperation = TransformOperation.All)
        {
            foreach (var seg in _elementTransformDeltaDictionary)
            {
                if (seg.Key is Slide slide)
                {
                    foreach (var e in slide.Elements.Where(e => !ElementProperty.GetIsLocked(e)).Where(e => ForceSnapForSlide || IsSnapshotable(e, transformOperation)))
                    {
                        ApplyDeltas(e, seg.Value);
                    }
                }
                else if (seg.Key is IElement element)
                {
                    ApplyDeltas(element, seg.Value);
                }
            }

            _elementTransformDeltaDictionary.Clear();
        }
    }
}
