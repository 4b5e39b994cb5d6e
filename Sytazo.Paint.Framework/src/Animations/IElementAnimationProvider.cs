using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 元素动画存储提供提供者
    /// </summary>
    public interface IElementAnimationProvider
    {
        /// <summary>
        /// 添加动画到指定的元素
        /// </summary>
        void AddAnimations(Element element, IEnumerable<IAnimation> animations);

        /// <summary>
        /// 获取指定元素的动画
        /// </summary>
        ObservableCollection<IAnimation> GetAnimations(Element element);
    }
}
