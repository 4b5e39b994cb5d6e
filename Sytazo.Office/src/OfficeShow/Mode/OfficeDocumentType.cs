namespace Sytazo.Office.OfficeShow.Mode
{
    /// <summary>
    /// The kind of Office document, chosen from the file extension.
    /// </summary>
    public enum OfficeDocumentType
    {
        Word,
        Excel,
        PowerPoint
    }
}
