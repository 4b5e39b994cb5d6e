/*
 * Records geometry changes to elements (bounds, rotation and transform matrix) and replays them
 * for undo and redo. A Builder snapshots elements before an edit with RecordSource and again with
 * RecordTarget, then produces an operation that finds each element by Id on the slide. Group
 * snapshots are recursive, storing each member's data in member order, and Undo restores members
 * by position. The builder can also roll elements back to their source snapshot without producing
 * an operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;

namespace Sytazo.Paint.Operations
{
    public class TransformElementsOperation : IOperation
    {
        private readonly Slide _slide;

        /// <summary>
        /// One entry per recorded element, pairing its Id with its source and target snapshots.
        /// </summary>
        private readonly ElementTransformData[] _elementsData;

        internal TransformElementsOperation([NotNull] Slide slide,
            [NotNull] IEnumerable<ElementTransformData> elementsData)
        {
            if (slide == null) throw new ArgumentNullException("slide");
            if (elementsData == null) throw new ArgumentNullException("elementsData");
            _slide = slide;
            // An array argument is kept as is; other sequences are copied once.
            _elementsData = elementsData as ElementTransformData[] ?? elementsData.ToArray();
        }

        /// <summary>
        /// Elements missing from the slide are skipped while the rest are restored and the
        /// selection boxes refreshed; only then is an InvalidOperationException thrown. With 3
        /// recorded and 1 missing, the message reads "An element is lost while Undo executing.
        /// Total count: 3, Lost count: 1."
        /// </summary>
        void IOperation.Undo()
        {
            var lostElementsData = new List<ElementTransformData>();
            foreach (ElementTransformData elementData in _elementsData)
            {
                Element element = _slide.GetElementById(elementData.ElementId);
                if (element == null)
                {
                    lostElementsData.Add(elementData);
                    continue;
                }
                UndoOneElement(element, elementData.Source);
            }
            _slide.RefreshSelectionBoxes();
            if (lostElementsData.Any())
            {
                bool moreThanOne = lostElementsData.Count > 1;
                string some = moreThanOne ? "Some" : "An";
                string s = moreThanOne ? "s" : "";
                string are = moreThanOne ? "are" : "is";
                throw new InvalidOperationException(string.Format("{0} element{1} {2} lost while Undo executing. ",
                    some, s, are) + string.Format("Total count: {0}, Lost count: {1}.", _elementsData.Length,
                        lostElementsData.Count));
            }
        }

        /// <summary>
        /// Restores bounds, rotation and transform, then recurses into group members, pairing the
        /// i-th current member with the i-th saved one. A group with more members than were saved
        /// makes the GroupSubElements indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private void UndoOneElement(Element element, ElementData data)
        {
            if (element == null) return;
            Action<Element, ElementData> fillData = (e, d) =>
            {
                e.Bounds = d.Bounds;
                e.Rotation = d.Rotation;
                e.Transform = d.Transform;
            };
            var groupElement = element as GroupElement;
            if (groupElement == null)
            {
                fillData(element, data);
                return;
            }
            fillData(groupElement, data);
            var subElements = groupElement.Elements.ToList();
            for (int i = 0; i < subElements.Count; i++)
            {
                UndoOneElement(subElements[i], data.GroupSubElements[i]);
            }
        }

        /// <summary>
        /// Redo writes only the top-level element, skips elements no longer on the slide without
        /// error, and assigns Transform only when the source and target matrices differ.
        /// </summary>
        void IOperation.Redo()
        {
            foreach (ElementTransformData elementData in _elementsData)
            {
                Element element = _slide.GetElementById(elementData.ElementId);
                if (element == null) continue;
                element.Bounds = elementData.Target.Bounds;
                element.Rotation = elementData.Target.Rotation;
                if (!Equals(elementData.Source.Transform, elementData.Target.Transform))
                    element.Transform = elementData.Target.Transform;
            }
            _slide.RefreshSelectionBoxes();
        }

        /// <summary>
        /// Collects source snapshots for a set of elements and turns them into one operation. After
        /// RecordTarget, CancelRecording or CancelAndRestore the builder is empty and can be
        /// reused.
        /// </summary>
        public class Builder
        {
            private readonly Slide _slide;
            private readonly List<Element> _elements = new List<Element>();
            private readonly List<ElementData> _sourceDataList = new List<ElementData>();
            private readonly List<ElementData> _targetDataList = new List<ElementData>();

            public Builder(Slide slide)
            {
                if (slide == null) throw new ArgumentNullException("slide");
                _slide = slide;
            }

            /// <summary>
            /// Starts a new recording and throws InvalidOperationException while a previous one is
            /// still pending.
            /// </summary>
            public void RecordSource([NotNull] IEnumerable<Element> elements)
            {
                if (elements == null) throw new ArgumentNullException("elements");
                if (_elements.Any()) throw new InvalidOperationException("不能重复记录 Bounds，必须取消或结束之前的记录。");
                AppendRecordingSource(elements);
            }

            /// <summary>
            /// Adds to the current recording without that check. The input is materialized so it is
            /// enumerated once for both lists, which stay aligned by index.
            /// </summary>
            public void AppendRecordingSource([NotNull]IEnumerable<Element> elements)
            {
                if (elements == null) throw new ArgumentNullException("elements");
                elements = elements as ICollection<Element> ?? elements.ToArray();
                _elements.AddRange(elements);
                _sourceDataList.AddRange(elements.Select(x => GetElementData(x)));
            }

            /// <summary>
            /// Captures each element's current state as its target, paired by index with its
            /// source, then resets the builder before returning.
            /// </summary>
            public TransformElementsOperation RecordTarget()
            {
                var data = new List<ElementTransformData>();
                for (int i = 0; i < _elements.Count; i++)
                {
                    var elementData = GetElementTransformData(_elements[i], _sourceDataList[i]);
                    _targetDataList.Add(elementData.Target);
                    data.Add(elementData);
                }
                var operation = new TransformElementsOperation(_slide, data);
                Reset();
                return operation;
            }

            private ElementTransformData GetElementTransformData(Element element, ElementData sourceData)
            {
                ElementData targetData = GetElementData(element);
                return new ElementTransformData(element.Id, sourceData, targetData);
            }

            /// <summary>
            /// Groups are snapshotted recursively. A group G with members A and H, where H holds B
            /// and C, yields G's data with sub-entries [A, H], and H's data with [B, C].
            /// </summary>
            private ElementData GetElementData(Element element)
            {
                var groupElement = element as GroupElement;
                if (groupElement == null)
                    return new ElementData(element.Bounds, element.Rotation, element.Transform);
                var datas = new List<ElementData>();
                foreach (Element subElement in groupElement.Elements)
                {
                    datas.Add(GetElementData(subElement));
                }
                return new ElementData(groupElement.Bounds, groupElement.Rotation, groupElement.Transform, datas);
            }

            public void CancelRecording()
            {
                Reset();
            }

            /// <summary>
            /// Writes every source snapshot back, including group members by position, and resets
            /// without creating an operation.
            /// </summary>
            public void CancelAndRestore()
            {
                _elements.ForEach((x, i) => CancelAndRestore(x, _sourceDataList[i]));
                Reset();
            }

            private void ElementDataFillToElement(Element element, ElementData data)
            {
                element.Bounds = data.Bounds;
                element.Rotation = data.Rotation;
                element.Transform = data.Transform;
            }

            private void CancelAndRestore(Element element, ElementData sourceData)
            {
                var groupElement = element as GroupElement;
                if (groupElement == null)
                {
                    ElementDataFillToElement(element, sourceData);
                    return;
                }
                ElementDataFillToElement(element, sourceData);
                for (int i = 0; i < groupElement.Elements.Count; i++)
                {
                    var list = groupElement.Elements.ToList();
                    CancelAndRestore(list[i], sourceData.GroupSubElements[i]);
                }
            }

            private void Reset()
            {
                _elements.Clear();
                _sourceDataList.Clear();
                _targetDataList.Clear();
            }

            /// <summary>
            /// Returns the source snapshot of an element in the current recording. IndexOf takes
            /// the first match, and an element that was not recorded throws ArgumentException.
            /// </summary>
            internal ElementData GetSourceTransformData(Element element)
            {
                int index = _elements.IndexOf(element);
                if (index < 0) throw new ArgumentException("未找到查询原始变换数据的 Element 实例，以至于无法生成其初始变换量。");
                return _sourceDataList[index];
            }
        }

        /// <summary>
        /// Immutable snapshot of one element's bounds, rotation and transform.
        /// </summary>
        internal class ElementData
        {
            public Rect Bounds { get; }

            public double Rotation { get; }

            public Matrix Transform { get; }

            /// <summary> 仅用于相应 Element 为 GroupElement 类型。当 GroupElement 包含 GroupElement 成员，顺序优先使用成员顺序。 </summary>
            public ReadOnlyCollection<ElementData> GroupSubElements { get; private set; }


            public ElementData(Rect bounds, double rotation, Matrix transform,
                List<ElementData> subElementDatas = null)
            {
                Bounds = bounds;
                Rotation = rotation;
                Transform = transform;
                // A missing list becomes empty, so non-group elements have no sub-entries; a
                // passed list is wrapped, not copied, so later changes to it show through.
                if (subElementDatas == null) subElementDatas = new List<ElementData>();
                GroupSubElements = new ReadOnlyCollection<ElementData>(subElementDatas);
            }
        }

        internal class ElementTransformData
        {
            public string ElementId { get; }

            public ElementData Source { get; }

            public ElementData Target { get; }

            /// <summary>
            /// This overload builds snapshots without group sub-entries, so Undo restores no
            /// members through it.
            /// </summary>
            public ElementTransformData(string elementId,
                Rect sourceBounds, Rect targetBounds,
                double sourceRotation, double targetRotation,
                Matrix sourceTransform, Matrix targetTransform)
            {
                ElementId = elementId;
                Source = new ElementData(sourceBounds, sourceRotation, sourceTransform);
                Target = new ElementData(targetBounds, targetRotation, targetTransform);
            }

            public ElementTransformData(string elementId, ElementData source, ElementData target)
            {
                ElementId = elementId;
                Source = source;
                Target = target;
            }
        }
    }
}
