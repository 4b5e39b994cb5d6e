/*
 * Notified when an element becomes selected and when it becomes unselected.
 */
namespace Sytazo.Paint.Framework
{
    public interface ISelectionSensitive
    {
        void Selected();

        void Unselected();
    }
}
