using System;
using System.Globalization;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The program's settings.
    /// </summary>
    public class AppConfigService
    {
        /// <summary>
        /// The language of the program's texts (a culture name); setting another one switches
        /// <see cref="Sytazo.Windows.Lang.Current"/> and raises <see cref="LanguageChanged"/>.
        /// </summary>
        public string Language
        {
            get => Sytazo.Windows.Lang.Current.Name;
            set
            {
                if (value == Language)
                {
                    return;
                }
                Sytazo.Windows.Lang.Current = CultureInfo.GetCultureInfo(value);
                LanguageChanged?.Invoke(value);
            }
        }

        public event Action<string> LanguageChanged;
    }
}
