using System.Windows.Ink;
using Sytazo.Paint.Ink.InkPredictors.DynamicRenderers;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     墨迹同步器
    /// </summary>
    internal interface IInkSynchronizer
    {
        /// <summary>
        ///     添加笔迹
        /// </summary>
        /// <param name="strokeInfo">要同步的笔迹</param>
        void AddRawStroke(DynamicRenderer.StrokeInfo strokeInfo);
    }
}
