using System.IO;
using System.Windows;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.IO;
using Sytazo.Platform;

namespace Sytazo.Start
{
    /// <summary>
    /// The program's start: the licence check first, then the main window with the board, then the plug-ins.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The licence: an unactivated program offers activation (ActivationWindow) and then runs unactivated.
            AuthorizationService.CurrentClient = new DefaultAuthorizationClient();
            AuthorizationService.UpdateActivationState();
            AuthorizationService.VerifyAuthorization();

            var window = new MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();

            // The plug-ins: the modules beside the program, in dependency order, and the utilities.
            var modules = new ModuleManager(ModuleManager.CreateCatalog(typeof(App).Assembly,
                Path.GetDirectoryName(typeof(App).Assembly.Location)));
            try
            {
                modules.InitializeModules();
            }
            catch (System.InvalidOperationException exception)
            {
                Log.Error(exception);
            }
            ServiceManager.ToolContainerService.AddUtilities(modules.GetUtilities());
        }
    }
}
