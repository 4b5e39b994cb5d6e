namespace Sytazo.Paint.Framework.Elements
{
    using Sytazo.Diagnostics.Annotations;
    using System.Diagnostics.CodeAnalysis;
    using Operations;

    /// <summary>
    /// 表示一个状态改变的结果。
    /// </summary>
    public abstract class ElementGroupingResult
    {
        /// <summary>
        /// 代表当前 Operation 所属的 Slide 的 <see cref="Slide.Id"/> 属性。
        /// </summary>
        private readonly string slideId;

        /// <summary>
        /// 初始化一个定义了 <see cref="SlideId"/> 属性的 <see cref="ElementGroupingResult"/> 类的新实例。
        /// </summary>
        /// <param name="slide">结果所属 Slide 页面。</param>
        protected ElementGroupingResult([CanBeNull] Slide slide)
        {
            // Only the slide's Id is kept, not the slide. A null slide leaves SlideId null, which
            // ElementGroupOperation rejects.
            this.slideId = slide?.Id;
        }

        /// <summary>
        /// 获取结果所属 Slide 页面的 Id。
        /// </summary>
        [CanBeNull]
        public string SlideId => this.slideId;

        /// <summary>
        /// 撤销这次状态改变。
        /// </summary>
        /// <param name="elementGroupOperation">引发状态改变的 <see cref="ElementGroupOperation"/>。</param>
        public abstract void Undo(ElementGroupOperation elementGroupOperation);

        /// <summary>
        /// 重做这次状态改变。
        /// </summary>
        /// <param name="elementGroupOperation">引发状态改变的 <see cref="ElementGroupOperation"/>。</param>
        public abstract void Redo(ElementGroupOperation elementGroupOperation);
    }
}
