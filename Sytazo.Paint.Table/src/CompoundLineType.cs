namespace Sytazo.Paint.Table
{
    /// <summary>
    /// The order of these members sets their numeric values, so reordering them changes the meaning
    /// of any stored number.
    /// </summary>
    public enum CompoundLineType
    {
        /// <summary>
        /// 双细线
        /// </summary>
        DoubleLines,
        /// <summary>
        /// 单细线
        /// </summary>
        SingleLine,
        /// <summary>
        /// 粗细双线
        /// </summary>
        ThickThinDoubleLines,
        /// <summary>
        /// 细粗双线
        /// </summary>
        ThinThickDoubleLines,
        /// <summary>
        /// 细粗细三线
        /// </summary>
        ThinThickThinTripleLines
    }
}
