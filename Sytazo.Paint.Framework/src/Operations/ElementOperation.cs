namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 元素的操作顶级基类
    /// </summary>
    public abstract class ElementOperation : ElementOperationBase
    {
        /// <summary>
        /// This defaults to true, so only the element constructor below can turn it off at
        /// construction time.
        /// </summary>
        private bool _shouldGotoSlide = true;

        /// <summary>
        /// 使用页面ID初始化 ElementOperation
        /// </summary>
        /// <param name="slideId">页面ID</param>
        protected ElementOperation(string slideId) : base(slideId)
        {
        }

        /// <summary>
        /// 使用页面所在的页面初始化 <see cref="ElementOperation"/>
        /// </summary>
        /// <param name="slide">页面所在的页面</param>
        protected ElementOperation(Slide slide) : base(slide)
        {
        }

        /// <summary>
        /// 使用页面上的元素初始化 <see cref="ElementOperation"/>
        /// </summary>
        /// <param name="element">页面上的元素</param>
        protected ElementOperation(Element element) : base(element)
        {
            // An element that is not on any slide has no page to jump back to after undo or redo.
            if (Slide.GetSlide(element) == null)
            {
                ShouldGotoSlide = false;
            }
        }

        /// <summary>
        /// 撤销和重做后是否应该跳转到操作所在页面，默认为 true。
        /// </summary>
        /// <remarks>
        /// 如果该操作是在页面上触发的操作，那么一般情况下 ShouldGotoSlide 为 true。
        /// <br/>
        /// 在一些特法的场景下，如切换模式时，操作的对象是当前页面的所有元素，而此时撤销操作后不希望 Paint 方会跳转回那个页面，可以将 ShouldGotoSlide 置为 false。
        /// </remarks>
        public bool ShouldGotoSlide
        {
            get => _shouldGotoSlide;
            protected set => _shouldGotoSlide = value;
        }
    }
}
