using System.IO;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The program's folders.
    /// </summary>
    public class AppPathService
    {
        /// <summary>
        /// The program's folder for temporary files; created when asked for.
        /// </summary>
        public string TempFolder => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Sytazo.EasiNote")).FullName;
    }
}
