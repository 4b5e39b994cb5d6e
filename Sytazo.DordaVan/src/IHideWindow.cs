/*
 * Declares a read-write IsHideWindowWhenClose flag that implementing windows must expose.
 */
namespace Sytazo.DordaVan
{
    public interface IHideWindow
    {
        bool IsHideWindowWhenClose { get; set; }
    }
}
