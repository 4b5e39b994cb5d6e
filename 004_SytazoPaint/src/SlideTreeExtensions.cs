using System.Windows.Documents;

namespace Sytazo.Paint
{
    /// <summary>
    /// 为 <see cref="Slide"/> 文档树提供扩展成员。
    /// </summary>
    public static class SlideTreeExtensions
    {
        /// <summary>
        /// 返回与跨页面的 <see cref="Slide.Content"/> 内部设计器层关联的 <see cref="AdornerLayer"/> 对象。
        /// </summary>
        /// <remarks>通过 <see cref="AdornerLayer"/> 将 <see cref="Adorner"/> 对象添加到 <see cref="Slide.Content"/> 中。</remarks>
        public static AdornerLayer GetInnerLayer(this Slide slide)
        {
            return AdornerLayer.GetAdornerLayer(slide.Canvas);
        }

        /// <summary>
        /// 返回与每个页面的 <see cref="Slide"/> 设计器外层关联的 <see cref="AdornerLayer"/> 对象。
        /// </summary>
        /// <remarks>通过 <see cref="AdornerLayer"/> 将 <see cref="Adorner"/> 对象添加到 <see cref="Slide"/> 中。</remarks>
        public static AdornerLayer GetOuterLayer(this Slide slide)
        {
            return AdornerLayer.GetAdornerLayer(slide);
        }
    }
}
