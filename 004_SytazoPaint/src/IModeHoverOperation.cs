/*
 * Mode operation called with input arguments while input hovers.
 */
namespace Sytazo.Paint
{
    public interface IModeHoverOperation :IModeOperation
    {
        void OnHover(ModeInputEventArgs e);
    }
}
