namespace Sytazo.Paint.Inks.HighPrecision.Inking
{
    /// <summary>
    ///     动态压感转换器
    /// </summary>
    public interface IDynamicPressureFactorConverter
    {

        /// <summary>
        ///     进行动态压感转换
        /// </summary>
        /// <param name="originPressureFactor">压感数值</param>
        /// <returns>动态压感转换后的结果</returns>
        float ConvertPressureFactor(float originPressureFactor);
    }
}
