using System;
using System.Diagnostics;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供当前对齐操作（<see cref="AlignerBase.Align(System.Windows.Rect,System.Windows.Point)"/> 和 <see cref="AlignerBase.Align(System.Windows.Rect)"/>）的方向对齐结果。该类不能被继承。
    /// </summary>
    [DebuggerDisplay("AlignResult: IsAligned={IsAligned,nq}, Offset={Offset,nq}, H={Horizontal.AlignmentData.Count,nq}, V={Vertical.AlignmentData.Count,nq}")]
    public sealed class AlignResult
    {
        private Func<object, object> _applyMethod;

        /// <summary>
        /// 获取是否进行了至少一个方向上的对齐效果。
        /// </summary>
        public bool IsAligned => this.Horizontal.IsAligned || this.Vertical.IsAligned;

        /// <summary>
        /// 水平方向的对齐结果。
        /// </summary>
        public SingleAlignResult Horizontal { get; }

        /// <summary>
        /// 垂直方向的对齐结果。
        /// </summary>
        public SingleAlignResult Vertical { get; }

        /// <summary>
        /// 存储当前对齐操作的相对偏移结果。
        /// </summary>
        public Vector Offset => new Vector(this.Horizontal.Offset, this.Vertical.Offset);

        /// <summary>
        /// 使用两个单方向的对齐结果初始化 <see cref="AlignResult"/> 类的新实例。
        /// </summary>
        ///
        /// <param name="horizontal">
        /// 水平方向的对齐结果。
        /// </param>
        /// <param name="vertical">
        /// 垂直方向的对齐结果。
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="horizontal"/> 或 <paramref name="vertical"/> 为 null。
        /// </exception>
        public AlignResult([NotNull] SingleAlignResult horizontal, [NotNull] SingleAlignResult vertical)
        {
            if (horizontal == null) throw new ArgumentNullException(nameof(horizontal));
            if (vertical == null) throw new ArgumentNullException(nameof(vertical));

            this.Horizontal = horizontal;
            this.Vertical = vertical;
        }

        internal void SetApplyMethod<T>([NotNull] Func<AlignResult, T, T> method)
        {
            if (method == null) throw new ArgumentNullException(nameof(method));

            this._applyMethod = source => method(this, (T) source);
        }

        /// <summary>
        /// 将对齐产生的偏移应用于指定数值。
        /// </summary>
        ///
        /// <typeparam name="T">
        /// 偏移操作目标的数据类型。
        /// </typeparam>
        /// <param name="source">
        /// 要进行偏移操作的目标数据。
        /// </param>
        /// <returns>
        /// 经过偏移操作后 <paramref name="source"/> 指定的数值。
        /// </returns>
        public T ApplyOffset<T>(T source)
        {
            if (this._applyMethod == null)
            {
                return source;
            }
            else
            {
                return (T) this._applyMethod(source);
            }
        }
    }
}
