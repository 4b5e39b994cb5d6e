/*
 * Declares paired callbacks, OnSelectedAlone and OnUnselectedAlone, for changes in sole selection.
 */
namespace Sytazo.Paint
{
    public interface ISelectedAloneNotifiable
    {
        void OnSelectedAlone();
        void OnUnselectedAlone();
    }
}
