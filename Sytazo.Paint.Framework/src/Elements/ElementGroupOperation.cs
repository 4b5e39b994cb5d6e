namespace Sytazo.Paint.Framework.Elements
{
    using Sytazo.Paint.Framework.Operations;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// 表示一个改变 <see cref="Element"/> 隶属状态的操作。
    /// </summary>
    public class ElementGroupOperation : ElementOperation
    {
        /// <summary>
        /// 代表组合结果。
        /// </summary>
        private readonly ElementGroupingResult elementGroupResult;

        /// <summary>
        /// 初始化 <see cref="ElementGroupOperation"/> 类的实例。
        /// </summary>
        /// <param name="elementGroupResult">一个状态的改变结果。</param>
        public ElementGroupOperation(ElementGroupingResult elementGroupResult)
            : base(elementGroupResult.SlideId)
        {
            // A result built without a slide has a null SlideId. Such a grouping cannot be undone,
            // so it is rejected here.
            if (string.IsNullOrEmpty(elementGroupResult.SlideId))
            {
                throw new ArgumentNullException("如果传入的元素组合没有在页面上，是不支持撤销重做");
            }

            this.elementGroupResult = elementGroupResult;
        }

        /// <summary>
        /// 获取状态改变的结果。
        /// </summary>
        public ElementGroupingResult ElementGroupResult => this.elementGroupResult;

        /// <summary>
        /// 返回此操作作用的 Slide。
        /// </summary>
        public Slide GetSlide()
        {
            // Makes the base slide lookup public so the grouping result can use it during Undo and
            // Redo.
            return base.GetSlide();
        }

        /// <summary>
        /// 执行重做。
        /// </summary>
        protected override void OnRedo()
        {
            // The result does the regrouping itself and gets this operation so it can reach the
            // slide.
            this.ElementGroupResult.Redo(this);
        }

        /// <summary>
        /// 执行撤销。
        /// </summary>
        protected override void OnUndo()
        {
            this.ElementGroupResult.Undo(this);
        }
    }
}
