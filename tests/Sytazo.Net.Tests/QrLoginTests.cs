/*
 * Drives QR login against a local stub server. The test fetches the QR image, then polls the
 * code's state while a second HttpClient plays the phone that scans and confirms. Login ends with
 * the user info, or with Disabled once the code has expired.
 */
using Stubs;
using Sytazo.Net.HttpServices;
using Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

namespace Sytazo.Net.Tests;

public class QrLoginTests
{
    private static QrLogin2 Login(QrLoginServer server) =>
        new("whiteboard", configuration: new HttpServiceConfiguration { Host = server.BaseAddress.ToString() })
        {
            // A 20 ms poll interval keeps the tests quick.
            Interval = TimeSpan.FromMilliseconds(20),
            CachePath = Directory.CreateTempSubdirectory(),
        };

    [Fact]
    public async Task LogsInFromImageToTokenToUserInfo()
    {
        await using var server = await QrLoginServer.StartAsync();
        server.Users["zhang"] = new UserInfo { UserName = "zhang", CnName = "张三", Phone = "13800000000", TokenId = "t-1" };
        using var phone = new HttpClient { BaseAddress = server.BaseAddress };
        var login = Login(server);

        var image = await login.GetLoginQrAsync();
        var states = new List<QrCodeState>();
        // The callback runs on each polled state and can see the same state several times. It acts
        // only the first time a state appears, so scan and confirm are each posted once.
        var result = await login.WaitUntilUserLoggedInAsync(image!.BarCode, state =>
        {
            states.Add(state);
            // The phone scans once the code is shown, and confirms once the PC has seen the scan.
            var action = state switch { QrCodeState.Ok => "scan?", QrCodeState.Scanned => "confirm?userName=zhang&", _ => null };
            if (action is not null && states.Count(s => s == state) == 1)
                phone.PostAsync($"app/{action}qrkey={image.BarCode}", null).Result.EnsureSuccessStatusCode();
        });

        // The saved image starts with the PNG signature.
        Assert.Equal([0x89, (byte)'P', (byte)'N', (byte)'G'], File.ReadAllBytes(image.FilePath)[..4]);
        Assert.Equal(QrCodeState.LoggedIn, result.State);
        Assert.Equal("张三", result.UserInfo!.CnName);
        Assert.Equal("t-1", result.UserInfo.TokenId);
        // Distinct collapses repeated polls of one state and keeps the order in which states first
        // appeared.
        Assert.Equal([QrCodeState.Ok, QrCodeState.Scanned, QrCodeState.LoggedIn], states.Distinct());
    }

    [Fact]
    public async Task AnExpiredCodeEndsAsDisabled()
    {
        await using var server = await QrLoginServer.StartAsync();
        // The code expires after 300 ms while each long poll returns after 100 ms, so several
        // polls pass before the state turns Disabled.
        server.CodeLifetime = TimeSpan.FromMilliseconds(300);
        server.LongPollTimeout = TimeSpan.FromMilliseconds(100);
        var login = Login(server);

        var image = await login.GetLoginQrAsync();
        var result = await login.WaitUntilUserLoggedInAsync(image!.BarCode, _ => { });

        Assert.Equal(QrCodeState.Disabled, result.State);
        Assert.Null(result.UserInfo);
    }
}
