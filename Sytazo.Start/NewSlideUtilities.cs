using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.Paint;
using Sytazo.Paint.Framework;

namespace Sytazo.Start
{
    /// <summary>
    /// "New slide": a new slide after the last, shown at once; one undo step takes it away again.
    /// </summary>
    [UtilitiesExport(typeof(NewSlideUtilities), Type = UtilitiesType.Painting)]
    public class NewSlideUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            ServiceManager.BoardService.InsertAndGoToNewSlideSmartly(new Slide());
        }
    }
}
