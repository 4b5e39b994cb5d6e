using System.Windows;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    /// <summary>
    /// 压感因子->压力转换器
    /// <para>由于实时笔迹的压力和尺寸是由 <see cref="Sytazo.Paint.Ink.Visual_.StrokeTipVisual"/> 来控制</para>
    /// <para>当压力传入 <see cref="Sytazo.Paint.Ink.Visual_.StrokeTipVisual.Redraw"/> 时根据 压力大小变化 笔的尺寸</para>
    /// <para>通过压感因子转压力 来定义 压力转 笔的尺寸变换 (实时笔迹时的尺寸变化)</para>
    /// </summary>
    public interface IPressureFactorToScaleConverter
    {
        /// <summary>
        /// 将原始压感因子根据 当前定义的<see cref="Sytazo.Paint.Inks.DryToWet.PressureFactorToScaleConverter"/> 中的数值计算实时笔迹的压力过程中的实际压力值
        /// </summary>
        /// <param name="stylusPointPressureFactor">点自身的压感因子</param>
        /// <returns>实时笔迹的压力过程中的实际压力值</returns>
        float PressureFactorToScalePressureFactor(float stylusPointPressureFactor);
    }
}
