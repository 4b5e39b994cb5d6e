/*
 * Adds or removes a fixed set of elements on the operation's slide, giving derived undo/redo
 * operations one helper for each direction. Both helpers resolve the slide through GetSlide, so
 * the Board must be injected first.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework.Exceptions;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 元素的添加或删除操作的顶级基类
    /// </summary>
    public abstract class ElementsAddOrRemoveOperation : ElementsOperation
    {
        /// <summary>
        /// 初始化 <see cref="ElementsAddOrRemoveOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="elements">关联的所有元素</param>
        protected ElementsAddOrRemoveOperation(Slide slide, IEnumerable<Element> elements) : base(slide, elements)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ElementsAddOrRemoveOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="element">关联的元素</param>
        protected ElementsAddOrRemoveOperation(Slide slide, Element element) : base(slide, element)
        {
        }

        /// <summary>
        /// 将当前的元素添加到对应的页面上。
        /// </summary>
        protected void AddElements()
        {
            GetSlide().Add(Elements);
        }

        /// <summary>
        /// 从对应的页面上删除当前的元素。
        /// </summary>
        protected void RemoveElements()
        {
            var slide = GetSlide();
            // Selection is cleared before removal. An ElementNotFoundException from Remove is
            // traced under the UndoRedo category rather than thrown, so removing elements that are
            // already gone does not stop the operation; with no Tracer set, nothing is recorded.
            slide.TryUnselect();

            try
            {
                slide.Remove(Elements);
            }
            catch (ElementNotFoundException e)
            {
                slide.GetSettings<TraceSettings>().Tracer?.Trace(e, "UndoRedo", nameof(ElementsAddOrRemoveOperation));
            }
        }
    }
}
