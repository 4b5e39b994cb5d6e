/*
 * Two ways to lay out items: icon view or grid view.
 */
namespace Sytazo.DordaVan.Explorer
{
    public enum ViewState
    {
        IconView,
        GridView
    }
}
