/*
 * Mode operation notified when its mode switches on or off.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModePrepareOperation : IModeOperation
    {
        void OnSwitchOn();

        void OnSwitchOff();
    }
}
