namespace Sytazo.Mcu
{
    /// <summary>
    /// The tier of a generation-8 product, told from its model name by
    /// <see cref="Generation8Helper.GetGeneration8ProductModel"/>.
    /// </summary>
    public enum Generation8ProductModel
    {
        Basic,
        Classic,
        Flagship,
        /// <summary>A generation-8 name (FH or BH) whose tier code is not known.</summary>
        Unknown,
        NonGeneration8,
    }
}
