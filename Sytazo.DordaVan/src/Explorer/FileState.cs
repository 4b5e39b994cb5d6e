/*
 * An item is either in its normal state or being renamed.
 */
namespace Sytazo.DordaVan.Explorer
{
    public enum FileState
    {
        Normal,
        Renaming
    }
}
