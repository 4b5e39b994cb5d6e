namespace Sytazo.Office.OfficeShow
{
    /// <summary>
    /// Called when the Office control has opened a document; isAutoPlay tells whether a presentation starts its
    /// show at once.
    /// </summary>
    public delegate void OfficeOpenCompletedHandler(bool isAutoPlay);

    /// <summary>
    /// Called when the user cancels opening a document in the progress window.
    /// </summary>
    public delegate void CancelProgressWindowHandler();
}
