/*
 * A mode used once: it has an active flag, an auto switch-off setting and an explicit end.
 */
namespace Sytazo.Paint
{
    public interface IOneTimeMode
    {
        bool IsActive { get; }
        bool AutoSwitchOff { get; set; }
        void EndOneTimeMode();
    }
}
