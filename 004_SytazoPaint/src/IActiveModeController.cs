/*
 * Reads the active mode, sets it (non-null only) and invalidates it.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public interface IActiveModeController
    {
        Mode ActiveMode { get; }

        void SetActiveMode([NotNull] Mode mode);
        void InvalidateActiveMode();
    }
}
