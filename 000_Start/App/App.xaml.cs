using System.Windows;

namespace Sytazo.Start
{
    /// <summary>
    /// The program's start: later parts are joined here (see README, "The start").
    /// </summary>
    public partial class App : Application
    {
    }
}
