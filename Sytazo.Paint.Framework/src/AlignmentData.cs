/*
 * Base for alignment data that can absorb other data. The untyped Merge refuses everything, while
 * the generic subclass accepts only data of its own type T and hands it to a typed Merge.
 */
using System;

namespace Sytazo.Paint.Framework
{
    public abstract class AlignmentData
    {
        /// <summary>
        /// 将可对齐的内容与当前对齐数据进行合并
        /// </summary>
        /// <param name="data">可对齐的内容</param>
        /// <param name="threshold">
        /// 阈值。当两个数据相差在这个绝对值范围内时认为数据没有差异，
        /// 这个阈值主要用于在浮点数计算时造成的精度偏差，以便完全贴合的对齐能够正确返回。
        /// </param>
        /// <returns>如果指定的数据内容可以与当前数据合并，那么返回 true，否则返回 false。</returns>
        public virtual bool Merge(AlignmentData data, double threshold) => false;
    }

    public abstract class AlignmentData<T> : AlignmentData where T : AlignmentData
    {
        protected abstract bool Merge(T data, double threshold);

        protected AlignmentData()
        {
            // With T as the base type, the type test in Merge would let every kind of data
            // through.
            if (typeof(T) == typeof(AlignmentData))
                throw new InvalidOperationException($"不允许构造 {nameof(AlignmentData)} 泛型参数的 {nameof(AlignmentData)} 对象。");
        }

        public sealed override bool Merge(AlignmentData data, double threshold) => data is T t && Merge(t, threshold);
    }
}
