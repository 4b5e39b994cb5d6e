using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.ArtWritingModes
{

    /// <summary>
    /// 由点转面 中基于动态笔尖的笔迹压感因子转化器
    /// </summary>
    public interface IArtInkStrokePressureFactorConverter
    {

        /// <summary>
        /// 将原始压感因子转化成基于笔迹特征后的压感因子(该转化需要考虑最近点得到的笔迹特征)
        /// </summary>
        /// <param name="originPressureFactor">原始压感因子</param>
        /// <param name="recentPoints">将要用于分析笔迹特征的最近点</param>
        /// <returns>压感因子</returns>
        float ConvertPressureFactor(float originPressureFactor, IReadOnlyList<StylusPoint> recentPoints = null);
    }
}
