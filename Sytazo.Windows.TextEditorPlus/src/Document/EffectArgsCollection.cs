/*
 * Holds a run's text-effect argument objects in insertion order, with at most one instance of each
 * concrete type. Add, Insert and the indexer setter each reject null and reject an item whose
 * exact runtime type is already present, so a collection filled through these members holds no two
 * items of one type. Contains, IndexOf and Remove match through each effect's own Equals, so a
 * different instance with equal values counts as a match. Equals compares element by element in
 * order, GetHashCode sums element hashes, and Clone builds a new collection from each item's
 * Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文本效果参数集合类。
    /// 使用列表维护效果参数，尽量避免类型显示转换操作，方便内部数据结构的迭代计算。
    /// 用法类似：
    /// (1)
    /// properties.EffectsArgs.Add(new HaloEffectArgs())
    /// (2)
    /// foreach(var effect in properties.EffectsArgs)
    ///    switch(effect)
    ///       case HaloEffectArgs h:....
    /// </summary>
    public class EffectArgsCollection : IList<ITextEffectArgs>
    {
        #region IEnumerable Member

        /// <summary>
        /// Returns the backing List's enumerator, so adding or removing items while a foreach is
        /// running makes that enumerator throw.
        /// </summary>
        public IEnumerator<ITextEffectArgs> GetEnumerator()
        {
            return effectArgsList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<ITextEffectArgs> Member

        public void Add(ITextEffectArgs item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // The check compares exact runtime types, not assignability, so a subclass of an
            // effect type counts as a different type and may sit beside its base.
            var target = item.GetType();
            if (effectArgsList.Any(x => x.GetType() == target))
            {
                // 检查不合法的添加行为，因为添加2个同类型的texteffect缺少内在逻辑
                throw new ArgumentOutOfRangeException(nameof(item), "same effect is exist");
            }

            effectArgsList.Add(item);
        }

        public void Clear()
        {
            effectArgsList.Clear();
        }

        /// <summary>
        /// List.Contains uses each element's Equals override, so a value-equal effect counts as
        /// present; for FillEffectArgs that means any entry whose brush compares equal.
        /// </summary>
        public bool Contains(ITextEffectArgs item)
        {
            return effectArgsList.Contains(item);
        }

        /// <summary>
        /// 指定的类型是否存在。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool ContainsType(Type type)
        {
            // Exact-type match, the same test Add uses; passing typeof(ITextEffectArgs) always
            // returns false because no object's runtime type is an interface.
            return effectArgsList.Any(x => x.GetType() == type);
        }

        public void CopyTo(ITextEffectArgs[] array, int arrayIndex)
        {
            effectArgsList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first element whose Equals matches the argument, which need not be the same
        /// instance.
        /// </summary>
        public bool Remove(ITextEffectArgs item)
        {
            return effectArgsList.Remove(item);
        }

        public int Count => effectArgsList.Count;

        public bool IsReadOnly => false;

        #endregion

        #region IList<ITextEffectArgs> Member

        public int IndexOf(ITextEffectArgs item)
        {
            return effectArgsList.IndexOf(item);
        }

        public void Insert(int index, ITextEffectArgs item)
        {
            // Insert and the indexer enforce the same one-per-type check as Add.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (ContainsType(item.GetType()))
            {
                throw new ArgumentOutOfRangeException(nameof(item), "same effect is exist");
            }

            effectArgsList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            effectArgsList.RemoveAt(index);
        }

        public ITextEffectArgs this[int index]
        {
            get => effectArgsList[index];
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                var target = value.GetType();
                // The slot being overwritten is skipped, so an effect can be replaced by another
                // of the same type. Example with [Halo, Fill]: this[0] = new HaloEffectArgs()
                // succeeds, while this[1] = new HaloEffectArgs() throws because index 0 already
                // holds a Halo.
                if (effectArgsList.Where((x, i) => i != index).Any(x => x.GetType() == target))
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "same effect is exist");
                }

                effectArgsList[index] = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            if (obj is EffectArgsCollection that)
            {
                //共同为空，视为相等
                if (that.effectArgsList.Count == 0 && effectArgsList.Count == 0)
                {
                    return true;
                }

                // At this point at least one side has items, so unequal counts rule out equality
                // before any element is compared.
                if (that?.effectArgsList.Count != effectArgsList.Count)
                {
                    return false;
                }

                // SequenceEqual compares elements pairwise in order with their Equals, so [Halo,
                // Fill] and [Fill, Halo] are unequal even though their hash sums match.
                return effectArgsList.SequenceEqual(that.effectArgsList);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Sums the item hashes, which is order-independent; the effect types hash by value or
            // type, so collections that compare equal hash the same.
            if (effectArgsList.Count > 0)
            {
                return effectArgsList.Aggregate(0, (v, e) => v + e.GetHashCode());
            }

            return 0;
        }
        #endregion

        #region 迭代方法

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public EffectArgsCollection Clone()
        {
            var newValue = new EffectArgsCollection();
            foreach (var item in effectArgsList)
            {
                // Goes through Add; Insert and the indexer keep the same one-per-type rule, so
                // the copy never holds duplicates.
                newValue.Add(item.Clone());
            }

            return newValue;
        }
        #endregion

        /// <summary>
        /// Backing store for every member; its order is the insertion order and is what Equals
        /// compares.
        /// </summary>
        private readonly List<ITextEffectArgs> effectArgsList = new ();
    }
}
