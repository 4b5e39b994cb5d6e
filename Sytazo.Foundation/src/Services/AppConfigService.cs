using System;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The program's settings.
    /// </summary>
    public class AppConfigService
    {
        /// <summary>
        /// Raised with the culture name when the language of the program's texts changes.
        /// </summary>
        public event Action<string> LanguageChanged;
    }
}
