namespace Sytazo.Windows.Notifications
{
    //
    // 摘要:
    //     Describes the result of a dialog after it closes.
    public enum ContentDialogResult
    {
        //
        // 摘要:
        //     The dialog remains open because no result has been selected.
        None = 0,
        //
        // 摘要:
        //     The primary button is selected.
        Primary = 1,
        //
        // 摘要:
        //     The secondary button is selected.
        Secondary = 2,
    }
}
