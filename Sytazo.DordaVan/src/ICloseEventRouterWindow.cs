/*
 * Declares a single parameterless ClickClose operation for implementing windows to provide.
 */
namespace Sytazo.DordaVan
{
    public interface ICloseEventRouterWindow
    {
        void ClickClose();
    }
}
