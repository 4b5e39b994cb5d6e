using System;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一个参与对齐的数据的基类。
    /// </summary>
    public abstract class AlignmentData
    {
        /// <summary>
        /// 尝试合并另一个对齐数据。
        /// </summary>
        /// <param name="data">要合并的对齐数据。</param>
        /// <param name="threshold">如果对齐数据间的距离小于指定的此值，则可以合并。</param>
        /// <returns>成功合并返回 true，否则返回 false。</returns>
        public virtual bool Merge(AlignmentData data, double threshold)
        {
            return false;
        }
    }

    /// <summary>
    /// 表示一个对齐的数据类型。
    /// </summary>
    /// <typeparam name="T">对齐数据的类型。</typeparam>
    public abstract class AlignmentData<T> : AlignmentData
        where T : AlignmentData
    {
        /// <summary>
        /// 为此类型的子类初始化 AlignmentData 类的新实例。
        /// </summary>
        protected AlignmentData()
        {
            if (typeof(T) == typeof(AlignmentData))
            {
                throw new InvalidOperationException("不允许构造 AlignmentData 泛型参数的 AlignmentData 对象。");
            }
        }

        /// <summary>
        /// 合并指定的数据。
        /// </summary>
        /// <param name="data">要合并的对齐数据。</param>
        /// <param name="threshold">如果对齐数据间的距离小于指定的此值，则可以合并。</param>
        /// <returns>成功合并返回 true，否则返回 false。</returns>
        protected abstract bool Merge(T data, double threshold);

        /// <summary>
        /// 尝试合并另一个对齐数据。
        /// </summary>
        /// <param name="data">要合并的对齐数据。</param>
        /// <param name="threshold">如果对齐数据间的距离小于指定的此值，则可以合并。</param>
        /// <returns>成功合并返回 true，否则返回 false。</returns>
        public sealed override bool Merge(AlignmentData data, double threshold)
        {
            var temp = data as T;
            return temp != null && Merge(temp, threshold);
        }
    }
}
