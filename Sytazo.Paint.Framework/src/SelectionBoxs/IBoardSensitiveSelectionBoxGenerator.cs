/*
 * Selection box generator that can be handed the Board it works on.
 */
namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface IBoardSensitiveSelectionBoxGenerator : ISelectionBoxGenerator
    {
        Board Board { get; set; }
    }
}
