/*
 * Fetches a login QR image asynchronously; the void wait method reports through a callback and
 * takes a cancellation source and a reset event.
 */
namespace Sytazo.Net.WebServices.Account;

using Velsatec.QrCode;

public interface IQRLogin
{
    string CachePath { get; set; }

    Task<QrCodeImageObject> GetLoginQrAsync();

    void WaitingLoginAsync(Action<QrLoginResult> callback, string barCode, CancellationTokenSource cancellationTokenSource, ManualResetEvent manualResetEvent);
}
