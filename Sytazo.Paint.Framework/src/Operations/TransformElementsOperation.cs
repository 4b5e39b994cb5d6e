/*
 * Captures per-element geometry snapshots (Bounds, Rotation, Transform and LogicalOriginPoint,
 * plus one nested snapshot per child of a group) and replays them as an undoable operation.
 * Builder takes a source snapshot when a transform starts and a target snapshot in RecordTarget,
 * pairs the two by list index into ElementTransformData, and then resets itself for the next
 * recording. Undo writes each Source back and redo writes each Target; top-level elements are
 * found on the slide by Id, and group children are found inside a snapshot's GroupSubElements by
 * Id. Both directions refresh the selection boxes afterwards. An element missing from the slide is
 * skipped on redo but reported by an exception at the end of undo.
 */
namespace Sytazo.Paint.Framework.Operations
{
    using Sytazo.Diagnostics;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Elements;

    /// <summary>
    /// 一个变换元素的撤销重做操作。
    /// </summary>
    public class TransformElementsOperation : ElementOperation
    {
        /// <summary>
        /// One before/after pair per recorded top-level element, in the order Builder recorded
        /// them; undo and redo both walk it front to back.
        /// </summary>
        private readonly ElementTransformData[] elementsTransformData;

        /// <summary>
        /// 初始化 <see cref="TransformElementsOperation"/> 类的新实例。
        /// </summary>
        /// <param name="slide">此撤销重做操作所擦做的页面。</param>
        /// <param name="elementsData">此撤销重做操作所擦做的元素的 Transform 相关数据。</param>
        internal TransformElementsOperation([NotNull] Slide slide, [NotNull] IEnumerable<ElementTransformData> elementsData) : base(slide)
        {
            // After this check, an array argument is kept as it is by the cast below rather than
            // copied; any other sequence is enumerated once into a new array.
            if (elementsData == null)
            {
                throw new ArgumentNullException(nameof(elementsData));
            }

            // 取得操作数组
            this.elementsTransformData = elementsData as ElementTransformData[] ?? elementsData.ToArray();
        }

        /// <summary>
        /// Restores the Source snapshot onto one element and, for a group, onto every descendant by
        /// recursion; a null element is ignored so that missing children do not throw here.
        /// </summary>
        private void UndoOneElement(Element element, ElementData data)
        {
            if (element == null) return;

            // Writes all four values unconditionally, including Transform; redo differs by
            // skipping an unchanged Transform.
            Action<Element, ElementData> assignment = (e, d) =>
            {
                e.Bounds = d.Bounds;
                e.Rotation = d.Rotation;
                e.Transform = d.Transform;
                e.LogicalOriginPoint = d.LogicalOriginPoint;
            };
            if (!(element is GroupElementBase group))
            {
                // 还原当前节点状态
                assignment(element, data);
                return;
            }
            // The group itself is restored before its children, so the children are rewritten
            // after any change the group's new Bounds or Transform causes.
            assignment(element, data);

            // 底层选中的节点：取消并重新选中
            group.Elements.ForEach(e =>
            {
                // Clearing the flag and then setting it again makes the value actually change for
                // each inner-selected child, so change handling runs after the group's geometry
                // was restored; writing true over true would not count as a change.
                if (e.IsGroupInnerSelected())
                {
                    e.SetIsGroupInnerSelected(false);
                    e.SetIsGroupInnerSelected(true);
                }
            });
            // 还原底层所有节点状态
            foreach (Element innerElement in group.Elements)
            {
                // 找到与当前节点匹配的内层节点 Data
                ElementData innerData = data.GroupSubElements.FirstOrDefault(subElement => subElement.ElementId == innerElement.Id);
                // Thrown partway through the walk, so the group and any children handled before
                // this one keep their restored state.
                if (innerData == null)
                {
                    throw new InvalidOperationException("撤销重做栈中找不到Id为" + innerElement.Id + "的元素");
                }

                // 还原变换信息
                UndoOneElement(innerElement, innerData);
            }
        }

        /// <summary>
        /// 执行重做操作。
        /// </summary>
        protected override void OnRedo()
        {
            // 变换某一项元素
            void action(Element element, ElementData data)
            {
                // Used for the top-level element and, through actionDeep, for each nested child.
                element.Bounds = data.Bounds;
                element.Rotation = data.Rotation;
                element.LogicalOriginPoint = data.LogicalOriginPoint;
                // 当变换没有改变时取消掉这次变换
                if (!Equals(element.Transform, data.Transform))
                {
                    // Matrix compares by value, so the Transform setter is skipped when the
                    // element already holds the snapshot's matrix.
                    element.Transform = data.Transform;
                }
            }
            // 变换某一项元素及其所有层级的子元素
            void actionDeep(Element element, ElementData data)
            {
                // Applies the snapshot and then recurses into a group's children, matching each
                // child to its snapshot by Id at every depth.
                action(element, data);
                if (element is GroupElementBase innerGroup)
                {
                    foreach (Element child in innerGroup.Elements)
                    {
                        ElementData childData = data.GroupSubElements.FirstOrDefault(subElement => subElement.ElementId == child.Id);
                        if (childData == null)
                        {
                            throw new InvalidOperationException("撤销重做栈中找不到Id为" + child.Id + "的元素");
                        }
                        actionDeep(child, childData);
                    }
                }
            }
            // The slide comes from the base operation; GetElementById below looks up only
            // top-level elements from the recorded data.
            var currentSlide = GetSlide();
            foreach (ElementTransformData tdata in this.elementsTransformData)
            {
                // 查找当前的元素
                Element element = currentSlide.GetElementById(tdata.ElementId);
                // A top-level element that is no longer on the slide is skipped without any error
                // on redo, unlike undo.
                if (element == null)
                {
                    continue;
                }
                // The element itself gets only the shallow action; its children, if it is a group,
                // are handled by the loop below.
                action(element, tdata.Target);

                // 兼容组合
                if (!(element is GroupElementBase group))
                {
                    continue;
                }

                // The group's children are set from the target snapshot at every level, as undo
                // does.
                foreach (Element innerElement in group.Elements)
                {
                    // 找到与当前节点匹配的内层节点 Data
                    ElementData innerData = tdata.Target.GroupSubElements.FirstOrDefault(subElement => subElement.ElementId == innerElement.Id);
                    if (innerData == null)
                    {
                        // Children already processed before the missing one keep their redone
                        // state when this exception escapes.
                        throw new InvalidOperationException("撤销重做栈中找不到Id为" + innerElement.Id + "的元素");
                    }
                    actionDeep(innerElement, innerData);
                }
            }
            // 刷新对应元素的包围盒
            ElementSelectionExtensions.RefreshSelectionBoxes(currentSlide);
        }

        /// <summary>
        /// 执行撤销操作。
        /// </summary>
        protected override void OnUndo()
        {
            // 页面上匹配不到的元素
            List<ElementTransformData> unmatchElements = new List<ElementTransformData>();

            var currentSlide = GetSlide();

            // 无法匹配页面上元素的 Data
            foreach (ElementTransformData tdata in this.elementsTransformData)
            {
                // 查找页面上对应的元素
                Element element = currentSlide.GetElementById(tdata.ElementId);
                // Missing elements are collected instead of thrown at once, so every element that
                // can be found is still restored first.
                if (element == null)
                {
                    // 如果找不到直接记录并忽略
                    unmatchElements.Add(tdata);
                    continue;
                }

                // 变换元素到初始状态
                UndoOneElement(element, tdata.Source);
            }

            // 刷新对应元素的包围盒
            ElementSelectionExtensions.RefreshSelectionBoxes(currentSlide);

            // 如果有未匹配的元素，则输出异常
            if (unmatchElements.Any())
            {
                // Builds the message wording from the count. For example, 2 lost out of 5 reads
                // "Some elements are lost while Undo executing. Total count: 5, Lost count: 2.",
                // and 1 lost reads "An element is lost ...". The throw comes only after the found
                // elements were restored and the selection boxes refreshed.
                bool multiple = unmatchElements.Count > 1;
                string prefix = multiple ? "Some" : "An";
                string suffix = multiple ? "s" : "";
                string verb = multiple ? "are" : "is";

                throw new InvalidOperationException($"{prefix} element{suffix} {verb} lost while Undo executing. " +
                                                    $"Total count: {elementsTransformData.Length}, Lost count: {unmatchElements.Count}.");
            }
        }

        /// <summary>
        /// 变换操作中单个元素的变换相关数据。
        /// </summary>
        internal class ElementData
        {
            /// <summary>
            /// A snapshot of one element's geometry; every field except groupSubElements is
            /// readonly, and groupSubElements is set only by the constructor.
            /// </summary>
            private readonly string elementId;
            private readonly Rect bounds;
            private readonly double rotation;
            private readonly Matrix transform;
            private readonly Point logicalOriginPoint;
            private ReadOnlyCollection<ElementData> groupSubElements;

            /// <summary>
            /// 获取内部元素 Id。
            /// </summary>
            public string ElementId => this.elementId;

            /// <summary>
            /// 获取内部元素 Bounds。
            /// </summary>
            public Rect Bounds => this.bounds;

            /// <summary>
            /// 获取内部元素 Rotation。
            /// </summary>
            public double Rotation => this.rotation;

            /// <summary>
            /// 获取内部元素 Transform。
            /// </summary>
            public Matrix Transform => this.transform;

            /// <summary>
            /// 获取内部元素 LogicalOriginPoint。
            /// </summary>
            public Point LogicalOriginPoint => this.logicalOriginPoint;

            /// <summary>
            /// 获取此信息的组合子项信息。
            /// </summary>
            public ReadOnlyCollection<ElementData> GroupSubElements
            {
                get => this.groupSubElements;
                private set => this.groupSubElements = value;
            }

            /// <summary>
            /// 初始化 <see cref="ElementData"/> 类的新实例。
            /// </summary>
            /// <param name="elementId">元素的 Id。</param>
            /// <param name="bounds">元素的 Bounds。</param>
            /// <param name="rotation">元素的 Rotation。</param>
            /// <param name="transform">元素的 Transform。</param>
            /// <param name="subElementDatas">此信息的组合子项信息。</param>
            public ElementData(string elementId, Rect bounds, double rotation, Matrix transform, Point logicalOriginPoint, [CanBeNull] List<ElementData> subElementDatas = null)
            {
                this.elementId = elementId;
                this.bounds = bounds;
                this.rotation = rotation;
                this.transform = transform;
                this.logicalOriginPoint = logicalOriginPoint;
                // A null list becomes an empty one, so GroupSubElements is never null; a leaf
                // snapshot then makes any by-Id child lookup return null.
                if (subElementDatas == null)
                {
                    subElementDatas = new List<ElementData>();
                }

                // ReadOnlyCollection wraps the given list rather than copying it, so the list
                // passed in must not be changed later.
                this.GroupSubElements = new ReadOnlyCollection<ElementData>(subElementDatas);
            }
        }

        /// <summary>
        /// 变换操作中单个物体的变换信息。
        /// </summary>
        internal class ElementTransformData
        {
            private readonly string elementId;
            private readonly ElementData source;
            private readonly ElementData target;

            /// <summary>
            /// 此元素的 <see cref="Element.Id"/> 属性。
            /// </summary>
            public string ElementId => this.elementId;

            /// <summary>
            /// 元素变换前的原始信息。
            /// </summary>
            public ElementData Source => this.source;

            /// <summary>
            /// 元素变换后的目的地信息。
            /// </summary>
            public ElementData Target => this.target;

            /// <summary>
            /// 初始化 <see cref="ElementTransformData"/> 类的新实例。
            /// </summary>
            /// <param name="elementId">元素 Id。</param>
            /// <param name="sourceBounds">源包围盒。</param>
            /// <param name="targetBounds">目标包围盒。</param>
            /// <param name="sourceRotation">源旋转角度。</param>
            /// <param name="targetRotation">目标旋转角度。</param>
            /// <param name="sourceTransform">源变换矩阵。</param>
            /// <param name="targetTransform">Target transform.</param>
            public ElementTransformData(string elementId, Rect sourceBounds, Rect targetBounds, double sourceRotation, double targetRotation, Matrix sourceTransform, Matrix targetTransform, Point logicalOriginPoint)
            {
                // Both snapshots built here share the one logicalOriginPoint argument and have no
                // group children.
                this.elementId = elementId;
                this.source = new ElementData(elementId, sourceBounds, sourceRotation, sourceTransform, logicalOriginPoint);
                this.target = new ElementData(elementId, targetBounds, targetRotation, targetTransform, logicalOriginPoint);
            }

            /// <summary>
            /// 初始化 <see cref="ElementTransformData"/> 类的新实例。
            /// </summary>
            /// <param name="elementId">元素 Id。</param>
            /// <param name="source">变换前的状态。</param>
            /// <param name="target">变换后的状态。</param>
            public ElementTransformData(string elementId, ElementData source, ElementData target)
            {
                this.elementId = elementId;
                this.source = source;
                this.target = target;
            }
        }

        /// <summary>
        /// 用于构建 Transform 操作。
        /// </summary>
        /// <remarks>
        /// 在开始 Transform 时调用 <see cref="Builder.RecordSource"/> 或 <see cref="Builder.AppendRecordingSource"/> 方法
        /// 在之后要将元素的Transform相关属性设置为目标值，然后调用 <see cref="Builder.RecordTarget"/> 方法（调用后当前状态
        /// 会被取消），会得到从源状态到目标状态的转换操作。如果 Transform 过程中想要取消当前的操作，而不想获得转换操作，则调用
        /// <see cref="Builder.CancelRecording"/> 方法。
        /// </remarks>
        public class Builder
        {
            /// <summary>
            /// 当前是否记录到了任一元素。
            /// </summary>
            public bool AnyElementsChanged => this.elementsSource.Any();

            /// <summary>
            /// Passed to every operation built by this builder; it is checked for null in the
            /// constructor.
            /// </summary>
            private readonly Slide slide;

            /// <summary>
            /// 元素集合的源状态。
            /// </summary>
            private readonly List<Element> elementsSource = new List<Element>();

            /// <summary>
            /// 元素初始时的变换信息。
            /// </summary>
            private readonly List<ElementData> sourceTransformData = new List<ElementData>();

            /// <summary>
            /// 元素结束时的变换信息。
            /// </summary>
            private readonly List<ElementData> targetTransformData = new List<ElementData>();

            /// <summary>
            /// 初始化 <see cref="Builder"/> 类的新实例。
            /// </summary>
            /// <param name="slide">当前操作所在的页面。</param>
            public Builder(Slide slide)
            {
                if (slide == null)
                {
                    throw new ArgumentNullException(nameof(slide));
                }

                this.slide = slide;
            }

            /// <summary>
            /// 记录指定元素的源状态。
            /// </summary>
            /// <param name="elements">要记录的元素集合。</param>
            /// <remarks>如果已经记录过了，必须在调用此方法之前先取消之前的记录。</remarks>
            public void RecordSource([NotNull] IEnumerable<Element> elements)
            {
                if (elements == null)
                {
                    throw new ArgumentNullException(nameof(elements));
                }

                // Refuses to start while records from an earlier call exist; AppendRecordingSource
                // has no such check.
                if (this.elementsSource.Any())
                {
                    throw new InvalidOperationException("不能重复记录 Bounds，必须取消或结束之前的记录。");
                }

                AppendRecordingSource(elements);
            }

            /// <summary>
            /// 如果已经记录过变换前状态，则追加新记录（否则记录）。
            /// </summary>
            /// <param name="elements">要记录的新元素集合。</param>
            public void AppendRecordingSource([NotNull] IEnumerable<Element> elements)
            {
                if (elements == null)
                {
                    throw new ArgumentNullException(nameof(elements));
                }

                // Materialized once so that the two AddRange calls below see the same elements in
                // the same order.
                elements = elements as ICollection<Element> ?? elements.ToArray();

                this.elementsSource.AddRange(elements);
                // The source snapshot is taken now, so this must run before the elements are
                // changed. elementsSource and sourceTransformData grow together and stay
                // index-aligned.
                this.sourceTransformData.AddRange(elements.Select(x => this.GetElementData(x)));
            }

            /// <summary>
            /// 取消指定元素的记录。
            /// </summary>
            /// <param name="elements">要取消记录的元素。</param>
            public void IgnoreRecordingSource([NotNull] IEnumerable<Element> elements)
            {
                if (elements == null)
                {
                    throw new ArgumentNullException(nameof(elements));
                }

                // Removing at the same index from both lists keeps them aligned. If an element was
                // appended twice and is ignored once, only its first record is removed.
                foreach (Element element in elements.Where(this.elementsSource.Contains))
                {
                    int index = this.elementsSource.IndexOf(element);
                    this.elementsSource.RemoveAt(index);
                    this.sourceTransformData.RemoveAt(index);
                }
            }

            /// <summary>
            /// 生成变换操作并应用。
            /// </summary>
            /// <returns>生成的变换操作。</returns>
            /// <remarks>此时会取消对变换前状态的记录，转而记录变换后状态。</remarks>
            public TransformElementsOperation RecordTarget()
            {
                // Pairs elementsSource[i] with sourceTransformData[i] and takes the target
                // snapshot from the element's current values, so the caller must apply the target
                // state before calling this.
                var tfData = new List<ElementTransformData>(this.elementsSource.Count);
                for (var i = 0; i < this.elementsSource.Count; i++)
                {
                    var tfDatum = this.GetElementTransformData(this.elementsSource[i], this.sourceTransformData[i]);
                    this.targetTransformData.Add(tfDatum.Target);
                    tfData.Add(tfDatum);
                }

                // With nothing recorded, this still returns an operation, holding an empty array;
                // AnyElementsChanged lets the caller check for that first.
                var operation = new TransformElementsOperation(this.slide, tfData);

                // 操作已生成，可以重置然后返回了
                this.Reset();

                return operation;
            }

            /// <summary>
            /// 获取指定元素的变换相关信息。
            /// </summary>
            /// <param name="element">元素。</param>
            private ElementTransformData GetElementTransformData(Element element, ElementData sourceData)
            {
                ElementData targetData = this.GetElementData(element);

                return new ElementTransformData(element.Id, sourceData, targetData);
            }

            /// <summary>
            /// 获取指定元素的变换相关信息。
            /// </summary>
            /// <param name="element">元素。</param>
            private ElementData GetElementData(Element element)
            {
                // 如果不是组合元素
                if (!(element is IGroupElement group))
                {
                    // A non-group element gets a snapshot with an empty GroupSubElements.
                    return new ElementData(element.Id, element.Bounds, element.Rotation, element.Transform, element.LogicalOriginPoint);
                }

                // 记录组合内部元素
                var subElementDatas = new List<ElementData>();
                // Children are recorded in the order group.Elements yields them; CancelAndRestore
                // depends on that order, while undo and redo match children by Id.
                foreach (Element innerElement in group.Elements)
                {
                    subElementDatas.Add(this.GetElementData(innerElement));
                }

                return new ElementData(element.Id, element.Bounds, element.Rotation, element.Transform, element.LogicalOriginPoint, subElementDatas);
            }

            /// <summary>
            /// 取消当前记录，但不取消元素的变换状态。
            /// </summary>
            /// <remarks>
            /// 这样之后元素就会变换到目标状态，并且原来的变换操作会失去作用。
            /// </remarks>
            public void CancelRecording()
            {
                // 重置
                this.Reset();
            }

            /// <summary>
            /// 取消当前记录，并将元素恢复到初始状态。
            /// </summary>
            /// <remarks>
            /// 这样之后元素就会变换到初始状态，并且原来的变换操作会失去作用。
            /// </remarks>
            public void CancelAndRestore()
            {
                // 还原
                this.elementsSource.ForEach((x, i) => this.CancelAndRestore(x, this.sourceTransformData[i]));

                // 重置
                this.Reset();
            }

            /// <summary>
            /// 根据具体数据设置指定 Element 的变换信息。
            /// </summary>
            /// <param name="element">Element。</param>
            /// <param name="data">信息值。</param>
            private void ElementDataFillToElement(Element element, ElementData data)
            {
                element.Bounds = data.Bounds;
                element.Rotation = data.Rotation;
                element.Transform = data.Transform;
                element.LogicalOriginPoint = data.LogicalOriginPoint;
            }

            /// <summary>
            /// 将指定元素变换回初始状态。
            /// </summary>
            /// <param name="element">需要回降的元素。</param>
            /// <param name="sourceData">变换回降的目标信息。</param>
            private void CancelAndRestore(Element element, ElementData sourceData)
            {
                // 如果不是组，则变换
                if (!(element is IGroupElement group))
                {
                    // Bounds, Rotation, Transform and LogicalOriginPoint are written back.
                    this.ElementDataFillToElement(element, sourceData);
                    return;
                }

                // 变换当前组节点
                this.ElementDataFillToElement(element, sourceData);

                // 变换节点下的所有子节点
                for (var i = 0; i < group.Elements.Count; i++)
                {
                    // Children are paired with snapshots by position, so a group whose Elements
                    // count grew since recording would index past GroupSubElements.
                    var subDatas = group.Elements.ToList();
                    this.CancelAndRestore(subDatas[i], sourceData.GroupSubElements[i]);
                }
            }

            /// <summary>
            /// 重置（用于结束一次有效的操作记录）。
            /// </summary>
            private void Reset()
            {
                // Clears all three lists together, which is what allows RecordSource to be called
                // again.
                this.elementsSource.Clear();
                this.sourceTransformData.Clear();
                this.targetTransformData.Clear();
            }

            /// <summary>
            /// 获取指定 <see cref="Element"/> 属性变换之前的状态。
            /// </summary>
            /// <param name="element">需要查询起始状态的 Element 实例。</param>
            internal ElementData GetSourceTransformData(Element element)
            {
                // Finds the first record of the element; an element that was never recorded, or
                // was removed by IgnoreRecordingSource, throws ArgumentException.
                var index = this.elementsSource.IndexOf(element);
                if (index < 0)
                {
                    throw new ArgumentException("未找到查询原始变换数据的 Element 实例，以至于无法生成其初始变换量。");
                }

                return this.sourceTransformData[index];
            }
        }
    }
}
