using System.Windows;
using System.Windows.Input;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// Runs the program's commands (e.g. <see cref="Utils.AppCommands"/>) as if the main window had raised them, so
    /// its command bindings handle them.
    /// </summary>
    public class CommandService
    {
        public void Execute(ICommand command, object parameter = null)
        {
            if (command is RoutedCommand routed)
            {
                var target = Application.Current?.MainWindow;
                if (routed.CanExecute(parameter, target))
                {
                    routed.Execute(parameter, target);
                }
            }
            else if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
