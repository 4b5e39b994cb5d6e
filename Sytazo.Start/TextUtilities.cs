using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Features.Elements.Texts;

namespace Sytazo.Start
{
    /// <summary>
    /// "Text": an editable text element, which enters editing once it is loaded so the user can type.
    /// </summary>
    [UtilitiesExport(typeof(TextUtilities), Type = UtilitiesType.Painting)]
    public class TextUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            BoardTools.Insert(new TextElement(true));
        }
    }
}
