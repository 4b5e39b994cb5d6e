/*
 * Maps a raw pressure factor onto a curve given as a WPF geometry. The pressure picks an x between
 * MinX and MaxX, and the height of the curve at that x, measured up from LineHeight, becomes the
 * new pressure.
 */
using System.Windows ;
using System.Windows.Media ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 软笔的压力抖动曲线几何数据集合类,<see cref="Inking.SoftPenPressureFactorByGeometryWritingMode"/>的辅助数据类。
/// </summary>
public class SoftPenPressureFactorByGeometryInfo
{
    /// <summary>
    /// 构造一个基于几何图形解析计算压力因数抖动曲线的数据集合类。
    /// </summary>
    /// <param name="calculatePressureFactorGeometry">计算压力因数抖动曲线的几何数据</param>
    /// <param name="minX">计算压力因数抖动曲线几何图形的最小X值</param>
    /// <param name="maxX">计算压力因数抖动曲线几何图形的最大X值</param>
    /// <param name="lineHeight">计算压力因数抖动曲线几何图形的高度，压力因数的抖动曲线的最高点为该数</param>
    public SoftPenPressureFactorByGeometryInfo ( Geometry calculatePressureFactorGeometry ,
        double                                            minX ,
        double                                            maxX ,
        double                                            lineHeight = 400d )
    {
        this.CalculatePressureFactorGeometry = calculatePressureFactorGeometry ;
        LineHeight                           = lineHeight ;
        MinX                                 = minX ;
        MaxX                                 = maxX ;
    }

    /// <summary>计算压力因数抖动曲线的几何数据。</summary>
    public Geometry CalculatePressureFactorGeometry { get ; }

    /// <summary>计算压力因数抖动曲线几何图形的高度，压力因数的抖动曲线的最高点为该数。</summary>
    public double LineHeight { get ; }

    /// <summary>计算压力因数抖动曲线几何图形的最小X值。</summary>
    public double MinX { get ; }

    /// <summary>计算压力因数抖动曲线几何图形的最大X值。</summary>
    public double MaxX { get ; }

    public float ConvertPressureFactor ( float originPressureFactor )
    {
        // Example: MinX 0, MaxX 200 and pressure 0.5 give x = 100. If the first point found has Y
        // 100 and LineHeight is 400, the result is (400 - 100) / 400 = 0.75.
        var pointsOnPath = PointOnGeometryHelper.GetPointsOnPath(
            (MaxX - MinX) * originPressureFactor + MinX ,
            CalculatePressureFactorGeometry
        ) ;
        var pressure = 0d ;
        // When the helper finds no point at that x, the pressure stays 0. The result lies in 0 to
        // 1 only when the point's Y is between 0 and LineHeight.
        if ( pointsOnPath.Count > 0 ) {
            pressure = LineHeight - pointsOnPath[ 0 ].Y ;
        }

        return (float)(pressure / LineHeight) ;
    }
}
