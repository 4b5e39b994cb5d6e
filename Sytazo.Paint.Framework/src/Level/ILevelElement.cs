namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// An element whose z-order a level storage keeps, known by its id.
    /// </summary>
    public interface ILevelElement
    {
        /// <summary>
        /// Unique id of the element.
        /// </summary>
        string Id { get; }
    }
}
