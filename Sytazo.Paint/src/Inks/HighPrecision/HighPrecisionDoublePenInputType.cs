namespace Sytazo.Paint.Inks.HighPrecision
{
    /// <summary>
    ///     双笔输入原始数据类型 用于对输入笔迹进行 选择转换规则的标记
    /// </summary>
    public enum HighPrecisionDoublePenInputType
    {
        /// <summary>
        /// 缺少属性
        /// </summary>
        MissingProperties = -1,
        
        /// <summary>
        ///     未知
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     手指
        /// </summary>
        Finger = 1,

        /// <summary>
        ///     细笔
        /// </summary>
        ThinPen = 2,

        /// <summary>
        ///     粗笔
        /// </summary>
        ThickPen = 3,

        /// <summary>
        ///     模拟笔压
        /// </summary>
        SimulatePressure = 4,

        /// <summary>
        ///     大物体书写
        /// </summary>
        LargeObject = 5
    }
}
