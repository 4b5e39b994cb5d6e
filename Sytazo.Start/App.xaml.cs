using System;
using System.Configuration;
using System.IO;
using System.Windows;
using EasiNote.UI.SlideBallManagement;
using Sytazo.DordaVan.Controls;
using Sytazo.EasiNote.Business.Services;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.IO;
using Sytazo.Paint;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media;
using Sytazo.Paint.Table;
using Sytazo.Platform;
using Sytazo.Storage;

namespace Sytazo.Start
{
    /// <summary>
    /// The program's start: the licence check first, then the main window with the board (opening the document
    /// named by the first argument, and the blackboard input), the plug-ins, the slide panel and the pipe hub.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The program's texts by key, which the parts show through Lang.
            Sytazo.Windows.Lang.Sources.Add(ProgramTexts.Source);

            // The program's messages (Sytazo.Windows' dialog service, which Foundation's dialogs go through).
            Sytazo.Windows.Notifications.DialogService.Current = new EasiDialogProvider();

            // The licence: an unactivated program offers activation (ActivationWindow) and then runs unactivated.
            AuthorizationService.CurrentClient = new DefaultAuthorizationClient();
            AuthorizationService.UpdateActivationState();
            AuthorizationService.VerifyAuthorization();

            // The save infos of the engine's elements and of Sytazo.EasiNote.FunctionDraw's coordinate system, so that slides save and load.
            SaveInfoProvider.Load(typeof(Board).Assembly);
            SaveInfoProvider.Load(typeof(SaveInfoProvider).Assembly);
            SaveInfoProvider.Load(typeof(TableElement).Assembly);
            SaveInfoProvider.Load(typeof(Sytazo.EasiNote.FunctionDraw.MathCoordinateControl).Assembly);

            // The media's controls: each audio's media bar, and the videos' play button (blank placeholder art).
            Audio.SetMediaBarProxy(new MediaBarFactory());
            Video.SetPlayButtonImageSource(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Sytazo.Foundation;component/Resources/Images/Video.PlayButton.png")));

            var window = new MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            // The tables copy cells to a file of save infos in the temp folder and paste them back, parsed with the
            // document's save infos, the runtime members (the cells' row and column) included.
            TableService.SaveInfoParser = new XmlCompoundDocumentSaveInfoParser(window.Document.SaveInfoManager) { IsRuntime = true };
            TableService.TempFolder = ServiceManager.AppPathService.TempFolder;

            if (e.Args.Length > 0)
            {
                window.Document.Open(window.Board, e.Args[0]);
            }
            window.StartBlackboard();
            window.Show();

            // The plug-ins: the modules beside the program, in dependency order, and the utilities.
            var modules = new ModuleManager(ModuleManager.CreateCatalog(typeof(App).Assembly,
                Path.GetDirectoryName(typeof(App).Assembly.Location)));
            try
            {
                modules.InitializeModules();
            }
            catch (InvalidOperationException exception)
            {
                Log.Error(exception);
            }
            ServiceManager.ToolContainerService.AddUtilities(modules.GetUtilities());

            // The slide panel, under the name its code hides it by.
            ServiceManager.ToolContainerService.RegisterPanel("SlideBallManager", new SlideBallManager());
            ServiceManager.ToolContainerService.ShowPanel("SlideBallManager");

            JoinPipe(window);
        }

        /// <summary>
        /// The board joins the pipe hub set in App.config as a whiteboard, is the active one while the main window
        /// is, and carries out what the hub routes to it on the current slide.
        /// </summary>
        private void JoinPipe(Window window)
        {
            void OnBoard(Action action) => Dispatcher.Invoke(action);
            var pipe = new WhiteboardPipeClient(
                path => OnBoard(() => ServiceManager.BoardService.AddElementSmartly(new Picture(path))),
                path => OnBoard(() => ServiceManager.BoardService.AddElementSmartly(new Video(path))),
                () => OnBoard(() => ServiceManager.BoardService.GoToPreviousSlideSmartly()),
                () => OnBoard(() => ServiceManager.BoardService.GoToNextSlideSmartly()));
            if (!pipe.Join(ConfigurationManager.AppSettings["PipeHost"], int.Parse(ConfigurationManager.AppSettings["PipePort"])))
            {
                Log.Info("No pipe hub at " + ConfigurationManager.AppSettings["PipeHost"] + ":" + ConfigurationManager.AppSettings["PipePort"]);
                return;
            }
            window.Activated += (s, e) => pipe.Activate();
            window.Deactivated += (s, e) => pipe.Deactivate();
            Exit += (s, e) => pipe.Leave();
            if (window.IsActive)
            {
                pipe.Activate();
            }
        }
    }
}
