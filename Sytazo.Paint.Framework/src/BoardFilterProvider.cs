/*
 * Keeps one filter instance per type for each Board in a private attached dependency property, and
 * keeps the board's controller in step with it. AddFilter creates the dictionary on first use and
 * subscribes to the board's Loaded and Unloaded events. A filter added while the board is loaded
 * goes to the controller at once; otherwise it waits for Board_Loaded, which registers missing
 * filters, points them at the current slide and enables them. Unloading only disables the filters,
 * so they stay registered and are enabled again on the next load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <see cref="Board"/> 绑定的滤镜字典。
    /// </summary>
    /// <remarks>
    /// WPF 特性要求，任何可作为可附加属性的对象都需要为引用类型。
    /// </remarks>
    internal class BoardAttachedFilterDictionary : Dictionary<Type, Filter>
    {
    }

    /// <summary>
    /// 提供对已附加到 <see cref="Board"/> 的滤镜的访问。
    /// </summary>
    public static class BoardFilterProvider
    {
        /// <summary>
        /// Only AddFilter creates and stores the dictionary, so on a board that never had a filter
        /// added the getter below returns null, and every reader here checks for that.
        /// </summary>
        private static readonly DependencyProperty BoardAttachedFilterDictionaryProperty =
            DependencyProperty.RegisterAttached("BoardAttachedFilterList", typeof(BoardAttachedFilterDictionary), typeof(Board),
                                                new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// 设置给定的对象上所具有的属性值。
        /// </summary>
        private static void SetBoardAttachedFilterDictionary(Board board, BoardAttachedFilterDictionary filterDictionary)
        {
            board.SetValue(BoardAttachedFilterDictionaryProperty, filterDictionary);
        }

        /// <summary>
        /// 返回给定的对象上所具有的属性值。
        /// </summary>
        [CanBeNull]
        private static BoardAttachedFilterDictionary GetBoardAttachedFilterDictionary(Board board)
        {
            return (BoardAttachedFilterDictionary) board.GetValue(BoardAttachedFilterDictionaryProperty);
        }

        /// <summary>
        /// 获取已附加到给定白板上的特定类型的滤镜。
        /// </summary>
        /// <typeparam name="T">滤镜类型。</typeparam>
        /// <param name="board">已附加的白板。</param>
        /// <returns>已附加的滤镜，如果滤镜不存在，则返回 null。</returns>
        [CanBeNull]
        public static T GetFilter<T>(this Board board) where T : Filter
        {
            // The key is the compile-time type argument, not the runtime type of the instance: a
            // filter added through AddFilter<Filter>(x) is found by GetFilter<Filter>() but not by
            // GetFilter of its concrete class.
            var dictionary = GetBoardAttachedFilterDictionary(board);
            if (dictionary != null)
                if (dictionary.TryGetValue(typeof(T), out var filter))
                    return (T) filter;

            return default;
        }

        /// <summary>
        /// 启用指定的滤镜类型。如果不存在类型，则创建一个新的实例。
        /// </summary>
        /// <typeparam name="T">滤镜类型。</typeparam>
        /// <param name="board">已附加滤镜的白板。</param>
        /// <returns>已附加的滤镜。</returns>
        public static T EnableFilter<T>(this Board board) where T : Filter, new()
        {
            var found = GetFilter<T>(board);
            // With no entry for T, the duplicate check in AddFilter passes, so the new instance is
            // stored and, on a loaded board, also registered with the controller.
            if (found == null)
            {
                found = new T();
                board.AddFilter(found);
            }

            // This also re-enables a filter that already existed but was switched off by
            // DisableFilter or by an unload.
            found.IsEnabled = true;
            return found;
        }

        /// <summary>
        /// 向指定的白板添加新的滤镜。
        /// </summary>
        /// <typeparam name="T">滤镜类型。</typeparam>
        /// <param name="board">已附加的白板。</param>
        /// <param name="filter">滤镜实例。</param>
        public static void AddFilter<T>(this Board board, T filter) where T : Filter
        {
            var key = typeof(T);
            // A second filter under the same type argument is ignored, and the first instance
            // stays in place.
            if (ContainFilter(board, key))
                return;

            var dictionary = GetBoardAttachedFilterDictionary(board);
            if (dictionary == null)
            {
                // The Loaded and Unloaded handlers are subscribed only when the dictionary is
                // first created, and nothing here sets the property back to null, so each board
                // gets them once.
                dictionary = new BoardAttachedFilterDictionary();
                SetBoardAttachedFilterDictionary(board, dictionary);

                board.Loaded   += Board_Loaded;
                board.Unloaded += Board_Unloaded;
            }

            dictionary.Add(key, filter);

            // On a board that is not loaded the filter is only recorded here; Board_Loaded later
            // adds it to the controller and enables it.
            if (board.IsLoaded)
            {
                board.Controller.AddFilter(filter);
                filter.IsEnabled = true;
            }
        }

        /// <summary>
        /// 禁用已添加的指定的滤镜类型。
        /// </summary>
        /// <typeparam name="T">滤镜类型。</typeparam>
        /// <param name="board">已附加滤镜的白板。</param>
        public static void DisableFilter<T>(this Board board) where T : Filter
        {
            var found = GetFilter<T>(board);
            if (found != null)
                found.IsEnabled = false;
        }

        /// <summary>
        /// 从指定白板移除附加的滤镜。
        /// </summary>
        /// <typeparam name="T">滤镜类型。</typeparam>
        /// <param name="board">已附加的白板实例。</param>
        public static void RemoveFilter<T>(this Board board) where T : Filter
        {
            var dictionary = GetBoardAttachedFilterDictionary(board);
            var key        = typeof(T);
            if (dictionary != null) dictionary.Remove(key);

            // OfType<T> matches T and every subtype of T, including filters not recorded in the
            // dictionary. ToList takes a snapshot, so removing filters from the controller does
            // not change the sequence while the loop runs over it.
            var found = board.Controller.GetFilters().OfType<T>().ToList();
            foreach (var filter in found)
            {
                filter.IsEnabled = false;
                board.Controller.RemoveFilter(filter);
            }
        }

        internal static bool ContainFilter(Board board, Type filterType)
        {
            var dictionary = GetBoardAttachedFilterDictionary(board);
            if (dictionary == null) return false;

            return dictionary.ContainsKey(filterType);
        }


        private static void Board_Unloaded(object sender, RoutedEventArgs e)
        {
            // Filters are only disabled; they stay in the controller and in the dictionary, so the
            // next Loaded enables them again.
            var dictionary = GetBoardAttachedFilterDictionary((Board) sender);
            if (dictionary == null) return;

            foreach (var item in dictionary)
            {
                item.Value.IsEnabled = false;
            }
        }

        private static void Board_Loaded(object sender, RoutedEventArgs e)
        {
            var board = (Board) sender;
            if (DesignerProperties.GetIsInDesignMode(board))
                return;

            // This snapshot keeps a filter that AddFilter already registered on a loaded board
            // from being added to the controller a second time.
            var existFilters = board.Controller.GetFilters().ToList();

            var dictionary = GetBoardAttachedFilterDictionary(board);
            if (dictionary == null) return;

            var currentSlide = board.CurrentSlide;
            // Filters are bound to the current slide, which must be a child of this board. In
            // debug builds a mismatch breaks into an attached debugger and then throws; otherwise
            // the handler returns and leaves every filter as it is.
            if (!ReferenceEquals(currentSlide.Parent, board))
            {
                if (DebuggingProperties.IsDebug)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();

                    throw new InvalidOperationException("启用附加到 Board 的 Filter 时，当前的页面不在 Board 上。" +
                                                        $"CurrentSlide.Parent={(currentSlide.Parent == null ? "null" : currentSlide.Parent.GetType().FullName)}");
                }

                return;
            }

            foreach (var value in dictionary)
            {
                if (!existFilters.Contains(value.Value))
                    board.Controller.AddFilter(value.Value);

                // A filter that is on is switched off before its slide is replaced and switched on
                // again afterwards, so its slide never changes while it is on.
                if (!ReferenceEquals(value.Value.CurrentSlide, currentSlide))
                {
                    if (value.Value.IsOn)
                    {
                        value.Value.SwitchOff();
                        value.Value.CurrentSlide = currentSlide;
                        value.Value.SwitchOn();
                    }
                    else
                        value.Value.CurrentSlide = currentSlide;
                }

                value.Value.IsEnabled = true;
            }
        }
    }
}
