/*
 * Stores two flags per element, a lock that blocks selection and a clone permission, in an
 * ElementActionExtension kept in the element's Extensions collection, and records changes to those
 * flags as undoable operations. The extension methods find that extension or create and attach one
 * on first access, so even a read can add an extension. OperationBuilder.DoOperation snapshots
 * each element's flags through GetSaveInfo, runs the caller's change, then snapshots them again.
 * It registers a ChangeElementActionOperation with the slide's undo/redo provider; that operation
 * holds the before and after pairs keyed by element Id. Undo and Redo write one side of each pair
 * back through SetSaveInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Storage;

namespace Sytazo.Paint.Actions
{
    /// <summary>
    /// <see cref="Element"/>的动作的助手类.
    /// </summary>
    public static class ElementActionExtensions
    {
        /// <summary>
        /// 获取一个布尔值, 该值指定是否阻止选中<see cref="Element"/>.
        /// </summary>
        /// <param name="element">要检查的<see cref="Element"/>.</param>
        /// <returns>如果<see cref="Element"/>被锁定, 为<c>true</c>, 否则为<c>false</c>.</returns>
        public static bool GetIsLocked(this Element element)
        {
            // Reading creates and attaches a new extension when none exists yet, so this getter
            // can change element.Extensions.
            return element.GetActionExtension().IsLocked;
        }

        /// <summary>
        /// 设置一个布尔值, 该值指定是否阻止选中<see cref="Element"/>.
        /// </summary>
        /// <param name="element">要设置的<see cref="Element"/>.</param>
        /// <param name="value"><see langword="true"/>来阻止选中此元素, 否则为<see langword="false"/>.</param>
        public static void SetIsLocked(this Element element, bool value)
        {
            element.GetActionExtension().IsLocked = value;
        }

        /// <summary>
        /// 获取一个布尔值，该值指定是否允许在单击“复制”和“粘贴”之后复制元素.
        /// </summary>
        /// <param name="element">要检查的元素.</param>
        /// <returns>如果允许克隆, 为<c>true</c>, 否则为<c>false</c>.</returns>
        public static bool GetCanClone([NotNull] this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetActionExtension().CanClone;
        }

        /// <summary>
        /// 设置一个布尔值，该值指定是否允许在单击“复制”和“粘贴”之后复制元素.
        /// </summary>
        /// <param name="element">要检查的元素.</param>
        /// <param name="value">如果允许克隆, 为<c>true</c>, 否则为<c>false</c>.</param>
        public static void SetCanClone(this Element element, bool value)
        {
            element.GetActionExtension().CanClone = value;
        }

        /// <summary>
        /// 获取<c>Element</c>的动作的扩展.
        /// </summary>
        /// <param name="element">管理<c>Element</c>的动作的扩展结果.</param>
        /// <returns>A <see cref="ElementActionExtension"/> instance.</returns>
        private static ElementActionExtension GetActionExtension(this Element element)
        {
            // Only the first ElementActionExtension in Extensions counts, and every get or set
            // repeats this linear scan.
            var result = element.Extensions.OfType<ElementActionExtension>().FirstOrDefault();
            if (result == null)
            {
                result = new ElementActionExtension();
                // Attaching the new instance means later calls and GetSaveInfo see this same
                // object, so the flags stay on the element.
                element.Extensions.Add(result);
            }

            return result;
        }
    }

    /// <summary>
    /// <see cref="Element"/> 的动作. 此类仅用于使用 <see cref="Element.Extensions"/>.
    /// </summary>
    public class ElementActionExtension :
        IExtension<Element>, IExtensionSavable<ElementSaveInfo>, ISavable
    {
        /// <summary>
        /// 获取或设置一个布尔值, 该值指定是否阻止选中<see cref="Element"/>.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 获取或设置一个布尔值，该值指定是否允许在单击“复制”和“粘贴”之后复制元素.
        /// </summary>
        public bool CanClone { get; set; }

        /// <summary>
        /// 附加
        /// 当附加到一个元素上后，进行某些操作
        /// </summary>
        public void Attached(Element owner)
        {
            // empty
        }

        /// <summary>
        /// 析构
        /// 当从一个元素分离时，进行某些操作
        /// </summary>
        public void Detached(Element owner)
        {
            // empty
        }

        /// <summary>
        ///  保存信息到<c>ElementSaveInfo</c>.
        /// </summary>
        /// <param name="info">要接收保存的信息的对象, 而不引发此对象.</param>
        public void GetSaveInfo(ref ElementSaveInfo info)
        {
            // Copies both flags into info; any other members of info are left as they were.
            info.IsLocked = this.IsLocked;
            info.CanClone = this.CanClone;
        }

        /// <summary>
        /// 设置 <c>ElementSaveInfo</c>.
        /// </summary>
        /// <param name="info">用于创建此对象的保存信息.</param>
        public void SetSaveInfo(ElementSaveInfo info)
        {
            // Overwrites both flags from info; Update below calls this to apply either the before
            // or the after snapshot.
            this.IsLocked = info.IsLocked;
            this.CanClone = info.CanClone;
        }

        /// <summary>
        /// <see cref="ElementActionExtension"/>中操作信息的改变.
        /// </summary>
        private class ChangeElementActionOperation : IOperation
        {
            /// <summary>
            /// 包含要更改的元素的Slide
            /// </summary>
            [NotNull]
            private readonly Slide _slide;

            /// <summary>
            /// 是否需要重新Select元素
            /// </summary>
            private readonly bool _isReselectNeeded;

            /// <summary>
            /// 元素Id到操作前后保存信息的字典
            /// </summary>
            private readonly Dictionary<string, Tuple<ElementSaveInfo, ElementSaveInfo>> _elementDeltaDictionary;

            /// <summary>
            /// 初始化<see cref="ChangeElementActionOperation"/>类的新实例.
            /// </summary>
            /// <param name="slide">包含要更改的<see cref="Element"/>的<see cref="Slide"/>.</param>
            /// <param name="deltaDictionary">正在更改的操作.</param>
            internal ChangeElementActionOperation(
                [NotNull] Slide slide,
                Dictionary<string, Tuple<ElementSaveInfo, ElementSaveInfo>> deltaDictionary)
            {
                this._slide = slide;
                this._elementDeltaDictionary = deltaDictionary;
                // Reselection is needed only when at least one element's IsLocked differs between
                // its before (Item1) and after (Item2) snapshot; a change to CanClone alone never
                // sets this.
                this._isReselectNeeded = this._elementDeltaDictionary.Any(
                    x => x.Value.Item1.IsLocked != x.Value.Item2.IsLocked);
            }

            /// <summary>
            /// 重写Undo方法
            /// </summary>
            void IOperation.Undo()
            {
                // Item1 is the snapshot taken before the action ran, so undoing restores it.
                this.Update(tuple => tuple.Item1);
            }

            /// <summary>
            /// 重写Redo方法
            /// </summary>
            void IOperation.Redo()
            {
                // Item2 is the snapshot taken right after the action ran.
                this.Update(tuple => tuple.Item2);
            }         

            /// <summary>
            /// 更新
            /// </summary>
            private void Update(Func<Tuple<ElementSaveInfo, ElementSaveInfo>, ElementSaveInfo> getDataToApply)
            {
                // Elements are looked up by Id on the slide on each call, so the operation acts on
                // whatever element the slide holds under that Id now.
                var elements = new List<Element>();

                foreach (var delta in this._elementDeltaDictionary)
                {
                    var element = this._slide.GetElementById(delta.Key);
                    elements.Add(element);
                    // An element without an ElementActionExtension is passed over: the ?. applies
                    // nothing and creates no extension.
                    element.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.SetSaveInfo(getDataToApply(delta.Value));
                }

                if (this._isReselectNeeded)
                {
                    // The slide reselects the elements only when every one of them is still
                    // selected; otherwise the selection is left alone.
                    if (elements.All(x => x.GetIsSelected()))
                    {
                        this._slide.Reselect(elements);
                    }
                }
            }
        }

        /// <summary>
        /// Nested inside ElementActionExtension so it can build the private
        /// ChangeElementActionOperation.
        /// </summary>
        public static class OperationBuilder
        {
            /// <summary>
            /// 对给定的一系列元素进行操作
            /// </summary>
            /// <param name="slide">用于操作的slide</param>
            /// <param name="elements">要操作的元素的集合</param>
            /// <param name="action">操作的类型</param>
            public static IOperation DoOperation(
                [NotNull] Slide slide, 
                [NotNull] IList<Element> elements, 
                Action<Element> action)
            {
                if (slide == null)
                {
                    throw new ArgumentNullException(nameof(slide));
                }

                if (elements == null)
                {
                    throw new ArgumentNullException(nameof(elements));
                }

                // Keys are element Ids, so Dictionary.Add throws ArgumentException if two elements
                // share an Id, and the elements before it have already been changed by action.
                var elementDeltaDictionary = new Dictionary<string, Tuple<ElementSaveInfo, ElementSaveInfo>>();

                foreach (var element in elements)
                {
                    var preInfo = new ElementSaveInfo();
                    // An element with no extension yet leaves preInfo exactly as its constructor
                    // made it.
                    element.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.GetSaveInfo(ref preInfo);

                    // A null action is allowed; it records identical before and after snapshots.
                    if (action != null)
                    {
                        action(element);
                    }

                    var curInfo = new ElementSaveInfo();
                    element.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.GetSaveInfo(ref curInfo);

                    elementDeltaDictionary.Add(element.Id, new Tuple<ElementSaveInfo, ElementSaveInfo>(preInfo, curInfo));
                }

                // Reselect always runs here, while Update reselects only after a lock change and
                // only when all elements are selected.
                slide.Reselect(elements);

                var operation = new ChangeElementActionOperation(slide, elementDeltaDictionary);
                // action has already applied the change, so the operation goes into the undo/redo
                // provider without running Redo first.
                Board.GetUndoRedoProvider(slide).Insert(operation);

                return operation;
            }
        }
    }
}
