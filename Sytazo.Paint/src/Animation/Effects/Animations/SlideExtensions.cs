/*
 * Extension methods that read and reorder a slide's animation list by handing each call to the
 * slide's SlideAnimationExtension. GetExtension returns the first such extension in the slide's
 * Extensions, or creates and adds one, so later calls share that instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    ///     幻灯片动画相关扩展
    /// </summary>
    public static class SlideExtensions
    {
        /// <summary>
        ///     获取动画列表
        /// </summary>
        /// <param name="slide">元素</param>
        public static ReadOnlyObservableCollection<IAnimation> GetAnimations(this Slide slide)
        {
            // Goes through GetExtension, so reading the list of a slide without the extension adds
            // one to it.
            return SlideExtensions.GetExtension(slide).Animations;
        }

        /// <summary>
        ///     移动动画至某个位置
        /// </summary>
        /// <param name="slide">幻灯片实例</param>
        /// <param name="oldIndex">旧的索引</param>
        /// <param name="newIndex">新的索引</param>
        public static void MoveAnimation(this Slide slide, int oldIndex, int newIndex)
        {
            SlideExtensions.GetExtension(slide).MoveAnimation(oldIndex, newIndex);
        }

        /// <summary>
        ///     移动多个动画至某个位置
        /// </summary>
        /// <param name="slide">幻灯片实例</param>
        /// <param name="oldIndexes">原来的索引集合</param>
        /// <param name="newIndex">新的索引</param>
        public static void MoveAnimations(this Slide slide, IList<int> oldIndexes, int newIndex)
        {
            // Checked here, before GetExtension, so a null list throws without adding an extension
            // to the slide.
            if (oldIndexes == null)
                throw new ArgumentNullException(nameof(oldIndexes));

            SlideExtensions.GetExtension(slide).MoveAnimations(oldIndexes, newIndex);
        }

        /// <summary>
        ///     获取幻灯片的动画扩展
        /// </summary>
        /// <param name="slide">幻灯片对象</param>
        public static SlideAnimationExtension GetExtension(Slide slide)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }
            SlideAnimationExtension? extension = slide.Extensions.OfType<SlideAnimationExtension>().FirstOrDefault();
            if (extension != null)
            {
                return extension;
            }

            // A slide with no animation extension gets one here; later calls find this same
            // instance first.
            extension = new SlideAnimationExtension();
            slide.Extensions.Add(extension);
            return extension;
        }
    }
}
