/*
 * Carries the state of one transform through the routed transform events: the owning slide, the
 * elements being changed, the elements and behavior that started the operation, the current
 * behavior and a growing set of elements whose change is to be suppressed. PrimaryElements starts
 * as the very same array as TransformingElements, and the internal setters let the framework
 * replace either one later. Suppressed elements are collected in a private list and exposed
 * through a read-only wrapper over that list, so handlers see every addition but cannot remove
 * any. The cancel flag and reason are plain stored values that this class never reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint.Framework {

    /// <summary>
    /// Sytazo.Paint.Framework.Transformations.Transformer 事件参数。
    /// </summary>
    public class TransformRoutedEventArgs : RoutedEventArgs {
        private readonly Slide m_Slide;

        /// <summary>
        /// 获取事件归属的白板对象。
        /// </summary>
        public Slide Slide => m_Slide;

        private Element[] m_TransformingElements;

        /// <summary>
        /// 获取与设置即将进行操作的图形。
        /// </summary>
        public Element[] TransformingElements {
            get => m_TransformingElements;
            internal set => m_TransformingElements = value;
        }

        private Element[] m_PrimaryElements;

        /// <summary>
        /// 获取与设置最初的操作对象。
        /// </summary>
        public Element[] PrimaryElements {
            get => m_PrimaryElements;
            internal set => m_PrimaryElements = value;
        }


        private TransformBehavior m_PrimaryBehavior;

        /// <summary>
        /// 获取与设置最初的操作行为。
        /// </summary>
        public TransformBehavior PrimaryBehavior {
            get => m_PrimaryBehavior;
            internal set => m_PrimaryBehavior = value;
        }

        /// <summary>
        /// Unlike the primary values, this has a public setter, so any handler receiving the args
        /// can change it.
        /// </summary>
        private TransformBehavior m_CurrentBehavior;

        /// <summary>
        /// 获取当前操作行为。
        /// </summary>
        public TransformBehavior CurrentBehavior {
            get => m_CurrentBehavior;
            set => m_CurrentBehavior = value;
        }

        private readonly IReadOnlyCollection<Element> m_ElementsThatOperationHasSuppressed;

        /// <summary>
        /// 获取已被抑制变换操作的元素。
        /// </summary>
        public IReadOnlyCollection<Element> ElementsThatOperationHasSuppressed => m_ElementsThatOperationHasSuppressed;

        /// <summary>
        /// Marked obsolete as an error, so any compile-time use fails; at run time it reads and
        /// writes the same flag as IsCanceled.
        /// </summary>
        [Obsolete("单词拼写错误，请使用 IsCanceled 属性替代。", true), EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCancled
        {
            get => IsCanceled;
            set => IsCanceled = value;
        }

        private bool m_IsCanceled;

        [Obsolete("这并不是 Sytazo.Paint.Framework 中的原生属性，因此众多核心功能并不支持它，如果不是需要处理网络冲突请求，请不要使用它。"), EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCanceled
        {
            get => m_IsCanceled;
            set => m_IsCanceled = value;
        }

        private CancelReason m_CancelReason;

        [Obsolete("这并不是 Sytazo.Paint.Framework 中的原生属性，因此众多核心功能并不支持它，如果不是需要处理网络冲突请求，请不要使用它。"), EditorBrowsable(EditorBrowsableState.Never)]
        public CancelReason CancelReason
        {
            get => m_CancelReason;
            set => m_CancelReason = value;
        }

        /// <summary>
        /// 使用指定的归属对象，以及操作对象构造 Sytazo.Paint.Framework.Transformations.TransformRoutedEventArgs。
        /// </summary>
        public TransformRoutedEventArgs(
            RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements)
            : this(routedEvent, slide, elements, TransformBehavior.Manual, TransformBehavior.Manual) { }

		/// <summary>
		/// Initialized before the constructor body runs, so the wrapper built at the end of the
		/// constructor has a list to wrap; only SuppressOperation adds to it.
		/// </summary>
		private readonly List<Element> m_ElementsThatOperationHasSuppressedBuffer = new List<Element>();
        
        /// <summary>
        /// 使用指定的归属对象，以及操作对象构造 Sytazo.Paint.Framework.Transformations.TransformRoutedEventArgs。
        /// </summary>
        public TransformRoutedEventArgs(
            RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements,
            TransformBehavior primaryBehavior, TransformBehavior currentBehavior
            ) : base(routedEvent) {
            // 设置归属的白板
            m_Slide = slide;

            // 设置适时变换的元素
            TransformingElements = elements as Element[] ?? elements.ToArray();
            // Arrays are stored as passed and other sequences are copied once; a null sequence
            // makes ToArray throw ArgumentNullException.
            PrimaryElements = TransformingElements;

            PrimaryBehavior = primaryBehavior;
            CurrentBehavior = currentBehavior;

            // ReadOnlyCollection wraps the buffer rather than copying it, so elements suppressed
            // after construction still show up through ElementsThatOperationHasSuppressed.
            m_ElementsThatOperationHasSuppressed = new ReadOnlyCollection<Element>(m_ElementsThatOperationHasSuppressedBuffer);
        }

        /// <summary>
        /// 抑制变换操作，被抑制操作的元素不会发生变换内容，变换过程中产生的属性更改，将会重置到变换前位置。
        /// </summary>
        /// <param name="element">指定的元素。</param>
        /// <exception cref="ArgumentNullException"> <paramref name="element"/> 为 null。 </exception>
        public void SuppressOperation([NotNull]Element element) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            // List.Contains is a linear scan using Equals, so an element already present is kept
            // only once, and adding n elements one by one costs O(n²) comparisons in total.
            if (!m_ElementsThatOperationHasSuppressedBuffer.Contains(element)) { 
                m_ElementsThatOperationHasSuppressedBuffer.Add(element);
            }
        }

        /// <summary>
        /// 抑制变换操作，被抑制操作的元素不会发生变换内容，变换过程中产生的属性更改，将会重置到变换前位置。
        /// </summary>
        /// <param name="elements">指定的元素集。</param>
        /// <exception cref="ArgumentNullException"> <paramref name="elements"/> 为 null。 </exception>
        public void SuppressOperation([NotNull]IEnumerable<Element> elements) {
            if (elements == null) {
                throw new ArgumentNullException("elements");
            }

            // The method group binds to the single-element overload, so each item gets the same
            // null check and duplicate skip.
            elements.ForEach(SuppressOperation);
        }
    }
}
