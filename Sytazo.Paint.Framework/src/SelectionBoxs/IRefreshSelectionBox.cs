/*
 * A single callback for refreshing a selection box.
 */
namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface IRefreshSelectionBox
    {
        void OnRefresh();
    }
}
