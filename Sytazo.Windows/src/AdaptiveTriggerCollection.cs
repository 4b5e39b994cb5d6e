/*
 * Keeps a list of adaptive conditions together with three sorted indexes over their minimum window
 * width, height and size. Every insert, remove, replace and clear goes through the Collection<T>
 * overrides, which update the list first and then the indexes, so each index stays in ascending
 * key order. A condition enters an index only for the minimums it sets: NaN width or height and
 * Size.Empty count as unset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public class AdaptiveTriggerCollection : Collection<AdaptiveCondition>
    {
        /// <summary>
        /// 储存宽度值和 Condition 的队列，因为必须保证 setter 是最新的，不然每次判断将浪费大量的计算资源
        /// </summary>
        internal SortedList<double, AdaptiveCondition> WidthSortedList { get; } = new();
        
        
        /// <summary>
        /// 储存高度值和 Condition 的队列，因为必须保证 setter 是最新的，不然每次判断将浪费大量的计算资源
        /// </summary>
        internal SortedList<double, AdaptiveCondition> HeightSortedList { get; } = new();

        /// <summary>
        /// Keyed by width plus height, then width, so a 800x600 and a 600x800 condition both fit;
        /// only a second condition of the same size makes Add throw.
        /// </summary>
        internal SortedList<(double sum, double width), (Size size , AdaptiveCondition condition)> SizeSortedList { get; } = new();

        public AdaptiveTriggerCollection()
        {
        }

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list rather than copying it, so only edits made
        /// through this collection keep the indexes current.
        /// </summary>
        public AdaptiveTriggerCollection(IList<AdaptiveCondition> items) : base(items)
        {
            foreach (var item in items)
            {
                if (!double.IsNaN(item.MinWindowWidth))
                {
                    // SortedList.Add throws ArgumentException on a duplicate key, so two
                    // conditions with the same minimum width cannot both be indexed.
                    WidthSortedList.Add(item.MinWindowWidth, item);
                }

                if (!double.IsNaN(item.MinWindowHeight))
                {
                    HeightSortedList.Add(item.MinWindowHeight, item);
                }

                // Size.Empty marks an unset size; a zero-by-zero size is still indexed with key (0, 0).
                if (Size.Empty != item.MinWindowSize)
                {
                    // For example, a 1024x768 minimum is stored under (1792, 1024), ahead of any
                    // size whose sides add up to more.
                    SizeSortedList.Add((item.MinWindowSize.Width + item.MinWindowSize.Height, item.MinWindowSize.Width), (item.MinWindowSize, item));
                }
            }
        }
        
        /// <inheritdoc />
        protected override void InsertItem(int index, AdaptiveCondition item)
        {
            // Keys are read from the condition at insertion; changing its minimums later leaves
            // the indexes under the old keys.
            base.InsertItem(index, item);
            if (!double.IsNaN(item.MinWindowWidth))
            {
                WidthSortedList.Add(item.MinWindowWidth, item);
            }
            if (!double.IsNaN(item.MinWindowHeight))
            {
                HeightSortedList.Add(item.MinWindowHeight, item);
            }
            if (Size.Empty != item.MinWindowSize)
            {
                SizeSortedList.Add((item.MinWindowSize.Width + item.MinWindowSize.Height, item.MinWindowSize.Width), (item.MinWindowSize, item));
            }
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            // Captured before removal, because afterwards this index refers to the next item or is
            // out of range.
            var item = this[index];
            base.RemoveItem(index);
            if (!double.IsNaN(item.MinWindowWidth))
            {
                // Removal is by key, so whichever condition holds that minimum is dropped; a
                // missing key is ignored.
                WidthSortedList.Remove(item.MinWindowWidth);
            }
            if (!double.IsNaN(item.MinWindowHeight))
            {
                HeightSortedList.Remove(item.MinWindowHeight);
            }
            if (Size.Empty != item.MinWindowSize)
            {
                SizeSortedList.Remove((item.MinWindowSize.Width + item.MinWindowSize.Height, item.MinWindowSize.Width));
            }
        }

        /// <inheritdoc />
        protected override void SetItem(int index, AdaptiveCondition item)
        {
            var oldItem = this[index];
            base.SetItem(index, item);
            // The old entries are removed before the new ones are added, so replacing a condition
            // with one of the same minimums does not hit a duplicate key.
            if (!double.IsNaN(oldItem.MinWindowWidth))
            {
                WidthSortedList.Remove(oldItem.MinWindowWidth);
            }
            if (!double.IsNaN(oldItem.MinWindowHeight))
            {
                HeightSortedList.Remove(oldItem.MinWindowHeight);
            }
            if (Size.Empty != oldItem.MinWindowSize)
            {
                SizeSortedList.Remove((oldItem.MinWindowSize.Width + oldItem.MinWindowSize.Height, oldItem.MinWindowSize.Width));
            }
            
            
            if (!double.IsNaN(item.MinWindowWidth))
            {
                WidthSortedList.Add(item.MinWindowWidth, item);
            }
            if (!double.IsNaN(item.MinWindowHeight))
            {
                HeightSortedList.Add(item.MinWindowHeight, item);
            }
            if (Size.Empty != item.MinWindowSize)
            {
                SizeSortedList.Add((item.MinWindowSize.Width + item.MinWindowSize.Height, item.MinWindowSize.Width), (item.MinWindowSize, item));
            }
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            // All three indexes are emptied along with the list so no stale key blocks a later
            // Add.
            base.ClearItems();
            WidthSortedList.Clear();
            HeightSortedList.Clear();
            SizeSortedList.Clear();
        }
    }
}
