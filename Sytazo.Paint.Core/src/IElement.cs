using Sytazo.Windows.Storage;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint
{
    /// <summary>
    /// 代表画板上一个幻灯的元素。<see cref="IElement"/>与<see cref="ISlide"/>共同实现
    /// 黑板系统的绘制与自定义功能。
    /// </summary>
    /// <seealso cref="ISlide"/>
    /// <seealso cref="ISlide.Elements"/>
    /// <seealso cref="ISlideCollectionController.AddElement"/>
    /// <seealso cref="ISlideCollectionController.RemoveElements"/>
    public interface IElement : IExtensible<IElement>, ISavable
    {
        /// <summary>
        /// 对元素进行形变。
        /// </summary>
        /// <param name="delta">形变量。</param>
        /// <remarks>
        /// 整个过程可理解为对元素进行函数映射（如<see cref="IInk"/>将二维空间上的轨迹
        /// 节点映射到元素坐标上）。此函数应在同一事务中完成，哪怕没有
        /// 任何形变也是如此；在此方法前后，元素承载的信息或功能都不可在
        /// 坐标意义上发生改变。事务的约束使得操作的撤销与全局形变（
        /// 如缩放）成为可能。
        /// </remarks>
        /// <seealso cref="TransformDelta"/>
        void Transform(TransformDelta delta);
    }
}
