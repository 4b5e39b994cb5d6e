using System.Windows.Ink;
using CurveSegment = System.Windows.Media.PathSegment;
using CurveSegmentCollection = System.Windows.Media.PathSegmentCollection;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// An ink that can be erased, reports erase start and end, and can split into new inks.
    /// </summary>
    internal interface IErasableInk : IInk, IEraseSensitive, ISplitErasableInk
    {
        /// <summary>
        /// When false, erasing leaves this ink untouched.
        /// </summary>
        bool IsErasable { get; }

        /// <summary>
        ///     获取临时墨迹容器
        /// </summary>
        StrokeCollection TempInkContainer { get; }

        /// <summary>
        ///     MUST NOT add this stroke to the visual tree
        /// </summary>
        Stroke InnerStroke { get; }

        /// <summary>
        /// 是否正在被进行橡皮擦操作
        /// </summary>
        bool IsErasing { get; set; }
    }
}
