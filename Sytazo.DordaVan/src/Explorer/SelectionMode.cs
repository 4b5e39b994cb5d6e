/*
 * Selection options: none, a single item, multiple items, or extended selection.
 */
namespace Sytazo.DordaVan.Explorer;

public enum SelectionMode
{
    None,
    Single,
    Multiple,
    Extend
}
