using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供当前对齐操作（<see cref="AlignerBase.Align(System.Windows.Rect,System.Windows.Point)"/> 和 <see cref="AlignerBase.Align(System.Windows.Rect)"/>）的某一方向对齐结果。该类不能被继承。
    /// </summary>
    [DebuggerDisplay("SingleAlignResult: IsAligned={IsAligned,nq}, Offset={Offset,nq}, Count={AlignmentData.Count,nq}")]
    public sealed class SingleAlignResult
    {
        internal AlignmentDataCollection AlignmentData { get; }

        /// <summary>
        /// 获取是否在当前方向进行了对齐效果。
        /// </summary>
        public bool IsAligned => this.AlignmentData.Any();

        /// <summary>
        /// 获取在当前方向产生的偏移量。
        /// </summary>
        public double Offset { get; }

        /// <summary>
        /// 初始化 <see cref="SingleAlignResult"/> 类的新实例，指定不存在当前方向的对齐辅助线数据。
        /// </summary>
        public SingleAlignResult()
        {
            this.AlignmentData = new AlignmentDataCollection();
        }

        /// <summary>
        /// 使用指定的对齐偏移距离和对齐辅助线数据初始化 <see cref="SingleAlignResult"/> 类的新实例。
        /// </summary>
        ///
        /// <param name="offset">
        /// 表示当前方向的偏移距离。
        /// </param>
        /// <param name="data">
        /// 表示产生的对齐辅助线数据。
        /// </param>
        public SingleAlignResult(double offset, IEnumerable<AlignmentData> data)
        {
            this.Offset = offset;
            this.AlignmentData = new AlignmentDataCollection();
            this.AlignmentData.Merge(data);
        }
    }
}
