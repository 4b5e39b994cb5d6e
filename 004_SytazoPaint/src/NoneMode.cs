/*
 * A mode with no behaviour of its own that sets SuppressSourceModeUnselect when switched away
 * from.
 */
namespace Sytazo.Paint
{
    public class NoneMode : Mode, IModeSwitching
    {
        internal NoneMode() { }


        public void OnSwitchingFrom(ModeSwitchingArgs args)
        {
            args.SuppressSourceModeUnselect = true;
        }

        public void OnSwitchingTo(ModeSwitchingArgs args)
        {
        }
    }
}
