namespace Sytazo.Office.OfficeShow.Mode
{
    /// <summary>
    /// What opening or annotating an Office document came to.
    /// </summary>
    public enum OfficePlayResult
    {
        Success,
        None,
        Error,
        FailOffice2003,
        NonMatching,
        OfficeUnknownError,
        ImportXlsError,
        InitThumbnailFailed,
        InsertAnnotationError,
        IsInstallWps,
        OfficeNotInstall,
        DocumentOverCount
    }
}
