/*
 * Kinds of item change: added, removed, or renamed.
 */
namespace Sytazo.DordaVan.Explorer
{
    public enum ChangeType
    {
        Add,
        Remove,
        Rename
    }
}
