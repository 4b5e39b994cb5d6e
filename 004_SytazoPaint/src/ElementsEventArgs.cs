/*
 * Pairs a set of elements with the slide they belong to. The single-element constructor wraps its
 * element in a one-item array and rejects only a null element. The sequence constructor rejects
 * both a null sequence and a null slide.
 */
using System;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    ///     提供与元素关联的附加数据
    /// </summary>
    public class ElementsEventArgs : EventArgs
    {
        /// <summary>
        ///     获取相关的元素。
        /// </summary>
        [NotNull]
        public IEnumerable<Element> Elements { get; private set; }

        /// <summary>
        ///     获取相关的索引。
        /// </summary>
        [NotNull]
        public Slide Slide { get; private set; }

        /// <summary>
        ///     使用指定的元素构造新的 ElementsEventArgs 实例。
        /// </summary>
        /// <param name="element">相关的元素。</param>
        public ElementsEventArgs([NotNull] Element element, Slide slide)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            Elements = new[] {element};
            Slide = slide;
        }

        /// <summary>
        ///     使用指定的元素构造新的 ElementsEventArgs 实例。
        /// </summary>
        /// <param name="elements">相关的多个元素</param>
        public ElementsEventArgs([NotNull] IEnumerable<Element> elements, [NotNull] Slide slide)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            // The sequence is kept as given, not copied, so each enumeration of Elements re-reads
            // the caller's source.
            Elements = elements;
            Slide = slide;
        }
    }
}
