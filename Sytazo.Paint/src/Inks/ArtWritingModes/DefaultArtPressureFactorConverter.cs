/*
 * Identity pressure converter used as the art-pen default: the input pressure comes back
 * unchanged.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.ArtWritingModes
{
    public class DefaultArtPressureFactorConverter : IArtInkStrokePressureFactorConverter
    {
        /// <summary>
        ///     转换一个初始压力值
        /// </summary>
        /// <param name="originPressureFactor">初始压力值</param>
        /// <param name="recentPoints">用于计算压力值的关键点</param>
        /// <returns>转换后的压力值</returns>
        public float ConvertPressureFactor(float originPressureFactor,
            IReadOnlyList<StylusPoint> recentPoints = null)
        {
            // recentPoints is never read, so null, an empty list or a full list all give the same
            // result.
            return originPressureFactor;
        }
    }
}
