using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 针对元素集合的撤销重做操作的顶级基类
    /// </summary>
    /// <remarks>这是给 Paint 之外的项目使用的基类，这不是一个良好的类，不应该在 Paint 内部使用。</remarks>
    public abstract class ElementsOperation : ElementOperationBase
    {
        /// <summary>
        /// 当前操作关联的所有元素
        /// </summary>
        public IReadOnlyList<Element> Elements { get; }

        /// <summary>
        /// 初始化 <see cref="ElementsOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="elements">关联的所有元素</param>
        protected ElementsOperation(Slide slide, IEnumerable<Element> elements) : base(slide.Id)
        {
            // This repeats what base(slide.Id) already set; slide must not be null, or slide.Id
            // throws before either assignment runs.
            SlideId = slide.Id;
            // The elements are copied, so later changes to the caller's sequence do not change
            // what the operation adds or removes.
            Elements = elements.ToArray();
        }

        /// <summary>
        /// 初始化 <see cref="ElementsOperation"/> 类
        /// </summary>
        /// <param name="slide">操作元素对应的页面</param>
        /// <param name="element">关联的元素</param>
        protected ElementsOperation(Slide slide, Element element) : base(slide.Id)
        {
            SlideId = slide.Id;
            Elements = new[] { element };
        }
    }
}
