using System;
using Sytazo.Office.OfficeShow;

namespace Sytazo.Office.Interfaces
{
    /// <summary>
    /// Opens an Office document from the board and reports its slide changes and its closing.
    /// </summary>
    public interface IOfficeDocumentService
    {
        event Action<PptSlideChangedEventArgs> OnPptSlideChanged;

        event Action<OfficeClosedEventArgs> OnPptClosed;

        bool OpenOffice(string filePath, string id = "");
    }
}
