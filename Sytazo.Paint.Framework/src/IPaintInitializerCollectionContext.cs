namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Handed to an IPaintInitializerCollector when the initializers are collected.
    /// </summary>
    public interface IPaintInitializerCollectionContext
    {
    }
}
