/*
 * Pairs the saved QR image path with the qrkey used for polling.
 */
namespace Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

public class QrCodeImageObject2
{
    public required string FilePath { get; init; }

    public required string BarCode { get; init; }
}
