/*
 * Exposes one readable and writable string identifier, LocalId.
 */
namespace Sytazo.Paint.UI
{
    public interface IInteractionScope
    {
        string LocalId { get; set; }
    }
}
