/*
 * Internal request model that exposes a read-only bar code string.
 */
namespace Sytazo.Net.WebServices.Account.Velsatec.QrCode.Models;

internal interface IQrCodeRequest
{
    string BarCode { get; }
}
