using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Services;

namespace Sytazo.Start
{
    /// <summary>
    /// The program's own module for the selection: it sets the selector-frame bar going over the board, so the
    /// modules that add buttons to it name it in DependsOnModuleNames.
    /// </summary>
    [ModuleExport(typeof(SelectorsModule))]
    public class SelectorsModule : ModuleBase
    {
        public override void Initialize()
        {
            ServiceManager.SelectorFrameService = new SelectorFrameService(ServiceManager.BoardService);
        }
    }
}
