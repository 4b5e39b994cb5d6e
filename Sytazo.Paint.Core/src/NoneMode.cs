/*
 * A mode with no behavior, shared as a single instance created by the static constructor.
 */
namespace Sytazo.Paint {
    public class NoneMode : Mode {

        private NoneMode() {}

        public static NoneMode Instance { get; private set; }

        static NoneMode() {
            Instance = new NoneMode();
        }
    }
}
