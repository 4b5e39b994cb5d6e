using System.Windows ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 软笔的压力因数抖动模式类，通过解析几何图形来计算压力因数。
/// </summary>
public class SoftPenPressureFactorByGeometryWritingMode : HighPrecisionInputFromBoardWritingMode,
    IDynamicPressureFactorConverter
{
    /// <summary>获取或设置几何图形解析计算压力因数抖动曲线的数据集合类。</summary>
    public SoftPenPressureFactorByGeometryInfo SoftPenPressureFactorByGeometryInfo { get ; set ; }

    /// <summary>
    /// 压力因数的模糊算法函数，通过解析几何图形来计算压力因数，然后返回算出的压力因数值。
    /// </summary>
    /// <param name="originPressureFactor">初始压力因数。</param>
    /// <returns>返回通过几何解析计算出的压力因数。</returns>
    public float ConvertPressureFactor ( float originPressureFactor ) =>
        SoftPenPressureFactorByGeometryInfo?.ConvertPressureFactor(originPressureFactor) ?? originPressureFactor ;
}
