using Sytazo.Paint.Framework;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The board modes the program switches to.
    /// </summary>
    public static class Modes
    {
        private static Mode _selector;

        /// <summary>
        /// Selecting, moving and transforming elements.
        /// </summary>
        public static Mode Selector => _selector ?? (_selector = new SelectionMode());
    }
}
