/*
 * A board setting for the ink prediction line length, in pixels, that raises change notification
 * through SetValue and defaults to 36.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 墨迹预测设置
/// </summary>
public class InkPredictorBoardSettings: BoardSettings
{
    /// <summary>
    /// 预测线的长度
    /// </summary>
    /// <remarks>单位是像素，在和触摸点间有一个调整系数</remarks>
    public double PredictDuration { get => _predictDuration; set => SetValue(ref _predictDuration, value); }

    private double _predictDuration = 36.0;
}
