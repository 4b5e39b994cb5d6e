using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 表示删除元素的撤销重做操作
    /// </summary>
    public class RemoveElementsOperation : ElementsAddOrRemoveOperation
    {
        /// <summary>
        /// 初始化 <see cref="RemoveElementsOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="elements">关联的元素</param>
        public RemoveElementsOperation(Slide slide, IEnumerable<Element> elements) : base(slide, elements)
        {
        }

        /// <summary>
        /// 初始化 <see cref="RemoveElementsOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="element">关联的元素</param>
        public RemoveElementsOperation(Slide slide, Element element) : this(slide, new[] { element })
        {
        }

        /// <summary>
        /// 内部方法，内部元素被删除
        /// </summary>
        protected override void OnRedo()
        {
            // Redo repeats the deletion.
            RemoveElements();
        }

        /// <summary>
        /// 内部方法，内部元素被添加
        /// </summary>
        protected override void OnUndo()
        {
            // Undo puts the same element instances back on the page.
            AddElements();
        }
    }
}
