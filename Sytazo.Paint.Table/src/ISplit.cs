/*
 * Contract for elements that redraw after skin or split changes.
 */
namespace Sytazo.Paint.Table
{
    public interface ISplit
    {
        void RefreshSkin();

        void RefreshSplit();
    }
}
