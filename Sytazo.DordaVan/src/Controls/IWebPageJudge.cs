/*
 * Reports whether a web page is showing; WebSafeEasiDialogProvider asks on each ShowAsync call to
 * choose which dialog to open.
 */
namespace Sytazo.DordaVan.Controls
{
    public interface IWebPageJudge
    {
        bool IsShowingWebPage { get; }
    }
}
