/*
 * Exposes a count of tip entries. For each index it gives a multiplication factor, plus
 * conversions in both directions between an original pressure factor and a current one.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes
{

    /// <summary>
    /// 用于获取<see cref="Sytazo.Paint.Inks.ArtWritingModes.DynamicInkDrawingAttributesBasedPressureFactorConverter"/>定义的笔锋效果配置
    /// </summary>
    public interface IArtDynamicInkTipPressureFactorProvider
    {
        /// <summary>
        /// 笔尖定义项个数
        /// </summary>
        int TipPressureCount { get; }

        float GetMultiplicationFactor(int index) ;

        float GetPressureFactor(int index, float originPressureFactor) ;

        float GetOriginFactor(int index, float currentPressureFactor);
    }
}
