/*
 * Extension methods that route a slide's animation queries and reordering to its
 * SlideAnimationExtension, creating one on first use.
 */
namespace Sytazo.Paint.Effects.Animations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Sytazo.Linq;

    /// <summary>
    /// 提供与幻灯动画相关的扩展方法。
    /// </summary>
    public static class SlideExtensions
    {
        /// <summary>
        /// 获取当前幻灯的动画序列集合。
        /// </summary>
        /// <param name="slide">幻灯。</param>
        /// <returns>获取到的集合。</returns>
        public static ReadOnlyObservableCollection<IAnimation> GetAnimations(this Slide slide)
        {
            return GetExtension(slide).Animations;
        }

        /// <summary>
        /// 移动指定索引的动画至新的索引位置。
        /// </summary>
        /// <param name="slide">要设置的幻灯。</param>
        /// <param name="oldIndex">原索引。</param>
        /// <param name="newIndex">新索引。</param>
        public static void MoveAnimation(this Slide slide, int oldIndex, int newIndex)
        {
            GetExtension(slide).MoveAnimation(oldIndex, newIndex);
        }

        /// <summary>
        /// 移动指定索引的动画至新的索引位置。
        /// </summary>
        /// <param name="slide">要设置的幻灯。</param>
        /// <param name="oldIndexes">原索引集合。</param>
        /// <param name="newIndex">新索引。</param>
        public static void MoveAnimations(this Slide slide, IList<int> oldIndexes, int newIndex)
        {
            // The null check is done here as well, before the extension is looked up or created.
            if (oldIndexes == null)
            {
                throw new ArgumentNullException(nameof(oldIndexes));
            }

            GetExtension(slide).MoveAnimations(oldIndexes, newIndex);
        }

        /// <summary>
        /// 获取指定对象的动画扩展描述信息。
        /// </summary>
        /// <param name="slide">要获取信息的幻灯对象。</param>
        /// <returns>幻灯的动画扩展信息。</returns>
        public static SlideAnimationExtension GetExtension(Slide slide)
        {
            if (slide == null)
            {
                throw new ArgumentNullException("slide");
            }

            // 先从元素的扩展集合中查找
            // 如果没有获取到则自动创建，并添加到扩展集合中
            var extension = slide.Extensions.OfType<SlideAnimationExtension>().FirstOrDefault();
            // The first SlideAnimationExtension found is used, so every call on a slide works on
            // one shared sequence.
            if (extension != null)
            {
                return extension;
            }

            // The new extension is added to the slide's Extensions, so later calls find and reuse
            // it.
            extension = new SlideAnimationExtension();
            slide.Extensions.Add(extension);

            return extension;
        }
    }
}
