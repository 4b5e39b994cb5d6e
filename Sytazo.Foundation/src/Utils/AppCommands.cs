using System.Windows.Input;

namespace Sytazo.EasiNote.Utils
{
    /// <summary>
    /// The program's commands; the main window binds them.
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        /// To the next slide.
        /// </summary>
        public static RoutedUICommand Forward { get; } = new RoutedUICommand("Forward", nameof(Forward), typeof(AppCommands));

        /// <summary>
        /// To the previous slide.
        /// </summary>
        public static RoutedUICommand Backward { get; } = new RoutedUICommand("Backward", nameof(Backward), typeof(AppCommands));
    }
}
