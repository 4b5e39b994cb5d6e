/*
 * Keeps elements of one slide in two lists. originElements holds them in the order added, and
 * sortedElements holds them in the order LevelManager.GetLevelSortedElements gives by level. Add
 * and AddRange fill both lists, and Remove, RemoveAt, RemoveAll and Clear take items out of both.
 * The indexer, enumeration, Count, Contains and IndexOf read the sorted list. Positional insert
 * and set throw, because position comes from the level order. Origin exposes the insertion order
 * as a read-only view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Framework.Level;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 根据元素所在的层级进行排序的集合。
    /// </summary>
    internal class LevelSortedElementCollection : IList<Element>
    {
        /// <summary>
        /// Created on first use by Origin. It wraps originElements, so it reflects later changes.
        /// </summary>
        private ReadOnlyCollection<Element> origin;

        private readonly Slide slide;

        /// <summary>
        /// Not readonly, because Add and AddRange replace it with the list LevelManager returns.
        /// </summary>
        private List<Element> sortedElements = new List<Element>();

        private readonly List<Element> originElements = new List<Element>();

        public LevelSortedElementCollection([NotNull]Slide slide)
        {
            this.slide = slide ?? throw new ArgumentNullException(nameof(slide));
        }

        private Slide Slide => this.slide;

        #region ICollection<Element>

        public void Add(Element item)
        {
            // A null item is dropped. In Debug builds a warning is logged through an exception
            // that is thrown and caught, never rethrown.
            if (item is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    try
                    {
                        throw new ArgumentException(
                            $"添加按层级排序的元素列表时，传入元素为空 {nameof(LevelSortedElementCollection)}.{nameof(Add)}(IEnumerable<Element>.element = null) 仅调试抛出",
                            nameof(item));
                    }
                    catch (Exception e)
                    {
                        Tracer.Warning(e, "Paint");
                    }
                }

                return;
            }

            // Recorded in originElements before the slide check, so in release builds an element
            // from another slide is still kept.
            this.originElements.Add(item);

            var slide = Slide.GetSlide(item);
            // When no slide is attached to the element, this collection's slide is assumed; Debug
            // builds throw instead.
            if (slide is null)
            {
                this.FixCannotFindSlideFromElement(out slide, item);
            }

            // An element from another slide throws in Debug builds and is logged in release
            // builds, then added anyway.
            if (slide != this.Slide)
            {
                try
                {
                    throw new ArgumentException(
                        $"传入的元素不在对应页面上，元素所在页面={slide.Id} 期望加入页面={this.Slide.Id} 这个异常只有调试下抛出");
                }
                catch (ArgumentException argumentException)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw;
                    }

                    Tracer.Error(argumentException);
                }
            }

            this.sortedElements.Add(item);

            // The whole sorted list is sorted again on every Add, using the element's slide.
            // Adding n items one at a time sorts n times, while AddRange sorts once.
            this.sortedElements = LevelManager.GetLevelSortedElements(slide, this.sortedElements);
        }

        /// <summary>
        /// Always sets slide to this collection's slide first. In Debug builds it then throws, with
        /// a message that depends on whether the slide's Elements contains the element.
        /// </summary>
        private void FixCannotFindSlideFromElement(out Slide slide, Element element)
        {
            slide = this.Slide;

            if (DebuggingProperties.IsDebug)
            {
                if (slide.Elements.Contains(element))
                {
                    throw new ArgumentException(
                        $"添加选择的元素在页面里面找到，但从附加属性没有找到对应的页面，请检查日志是否存在模式没有正确关闭，这个异常只有调试下抛出");
                }
                else
                {
                    throw new ArgumentException(
                        $"添加选择的元素没有在页面里面找到，请检查是否给元素添加选择时元素已经加入到页面，这个异常只有调试下抛出");
                }
            }
        }

        /// <summary>
        /// Removes the item from both lists, but the result reports only the sorted list.
        /// </summary>
        public bool Remove(Element item)
        {
            this.originElements.Remove(item);
            return this.sortedElements.Remove(item);
        }

        public void Clear()
        {
            this.originElements.Clear();
            this.sortedElements.Clear();
        }

        public bool Contains(Element item)
        {
            if (item is null)
            {
                return false;
            }

            return this.sortedElements.Contains(item);
        }

        public int Count => this.sortedElements.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// Copies through ToArray, which makes an extra copy of the sorted list.
        /// </summary>
        void ICollection<Element>.CopyTo(Element[] array, int arrayIndex)
        {
            this.sortedElements.ToArray().CopyTo(array, arrayIndex);
        }

        #endregion

        #region IEnumerable<Element>

        public IEnumerator<Element> GetEnumerator()
        {
            // List<T>.Enumerator is a struct, so returning it boxes it.
            return this.sortedElements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region IList<Element>

        public int IndexOf(Element item)
        {
            if (item is null)
            {
                return -1;
            }

            return this.sortedElements.IndexOf(item);
        }

        public void Insert(int index, Element item)
        {
            throw new NotSupportedException("有序集合无法在指定序号处插入元素。");
        }

        /// <summary>
        /// An index past the end is ignored. A negative index reaches the list indexer and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= this.sortedElements.Count)
            {
                return;
            }

            var item = this.sortedElements[index];
            this.originElements.Remove(item);
            this.sortedElements.RemoveAt(index);
        }

        Element IList<Element>.this[int index]
        {
            get => this.sortedElements[index];
            set => throw new NotSupportedException("有序集合无法设置指定序号处的元素。");
        }

        public void AddRange(IEnumerable<Element> collection)
        {
            foreach (var element in collection)
            {
                if (element is null)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        try
                        {
                            throw new ArgumentException(
                                $"添加按层级排序的元素列表时，传入元素为空 {nameof(LevelSortedElementCollection)}.{nameof(AddRange)}(IEnumerable<Element>.element = null) 仅调试抛出",
                                nameof(collection));
                        }
                        catch (Exception e)
                        {
                            Tracer.Warning(e, "Paint");
                        }
                    }

                    continue;
                }

                // Nulls are skipped, with a Debug warning. The other elements go into
                // originElements only, and the sort below builds the sorted list from there.
                this.originElements.Add(element);
            }

            // The sort source is originElements, so the result covers everything added so far, not
            // just this batch.
            if (this.originElements.Any())
            {
                var slide = this.Slide;

                // Below 10 elements, those no longer on the slide are first removed from
                // originElements; from 10 up this check is skipped. For example, with 3 elements
                // where the second is gone, index 1 is removed and i steps back so the new index 1
                // is checked.
                if (this.originElements.Count < 10)
                {
                    for (var i = 0; i < this.originElements.Count; i++)
                    {
                        var element = this.originElements[i];
                        if (!slide.Contains(element))
                        {
                            //元素已经不在了
                            this.originElements.RemoveAt(i);
                            // 移除后后面的元素前移，所以要 i--
                            i--;
                        }
                    }
                }

                this.sortedElements = LevelManager.GetLevelSortedElements(slide, this.originElements);
            }
        }

        /// <summary>
        /// The predicate runs over both lists, and the count returned comes from the sorted list.
        /// </summary>
        internal int RemoveAll([NotNull] Predicate<Element> match)
        {
            this.originElements.RemoveAll(match);
            return this.sortedElements.RemoveAll(match);
        }

        /// <summary>
        /// The wrapper is created once and shared. It is a live view, not a snapshot.
        /// </summary>
        public ReadOnlyCollection<Element> Origin
        {
            get
            {
                if (this.origin is null)
                {
                    this.origin = new ReadOnlyCollection<Element>(this.originElements);
                }

                return this.origin;
            }
        }

        #endregion
    }
}
