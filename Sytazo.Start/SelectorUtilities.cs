using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.EasiNote.Foundation.Services;

namespace Sytazo.Start
{
    /// <summary>
    /// "Select": the board selects, moves and transforms elements.
    /// </summary>
    [UtilitiesExport(typeof(SelectorUtilities), Type = UtilitiesType.Painting)]
    public class SelectorUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            ServiceManager.BoardService.CurrentMode = Modes.Selector;
        }
    }
}
