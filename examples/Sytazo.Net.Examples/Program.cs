using System.Net;
using Stubs;
using Sytazo.Net.HttpDns;
using Sytazo.Net.HttpServices;
using Sytazo.Net.HttpServices.Account.Velsatec.QrCode;

namespace Sytazo.Net.Examples;

/// <summary>
/// Runs a job of Sytazo.Net on the user's input: Sytazo.Net.Examples &lt;command&gt; [arguments].
/// Without a gateway or host of the user's, each command starts its stand-in server on 127.0.0.1.
/// </summary>
internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        switch (args.FirstOrDefault())
        {
            case "httpdns" when args.Length == 5 && args[2].StartsWith("https://"):
                return await ResolveAsync(args[1], new Uri(args[2]), args[3], args[4], null);
            case "httpdns" when args.Length >= 2:
                await using (var gateway = await HttpDnsGatewayServer.StartAsync("example-key", "example-secret", MonitorApiKey))
                {
                    // With just a host, no records are added, so the resolution may come back
                    // empty.
                    if (args.Length > 2)
                        gateway.Records[args[1]] = args.Skip(2).Select(IPAddress.Parse).ToArray();
                    Console.WriteLine($"stand-in gateway {gateway.BaseAddress} knows {gateway.Records.Count} host(s)");
                    return await ResolveAsync(args[1], gateway.BaseAddress, gateway.AccessKey, gateway.Secret, gateway.CreateTrustingHandler(), gateway);
                }
            case "qrlogin" when args.Length == 2:
                return await QrLoginAsync(args[1], null);
            case "qrlogin":
                await using (var server = await QrLoginServer.StartAsync())
                {
                    server.Users["demo"] = new UserInfo { UserName = "demo", CnName = "示例用户", Phone = "10000000000", TokenId = "demo-token" };
                    Console.WriteLine($"stand-in login server {server.BaseAddress}; the phone side scans and confirms as 'demo'");
                    return await QrLoginAsync(server.BaseAddress.ToString(), server.BaseAddress);
                }
            case "webservice":
                return WebServiceExample.Run(args.Skip(1).ToArray());
            // An odd argument count of at least 3 means the command plus whole file/target pairs.
            case "download" when args.Length >= 3 && args.Length % 2 == 1:
                return await FileTransferExample.DownloadAsync(args[1..]);
            case "upload" when args.Length == 2:
                return await FileTransferExample.UploadAsync(args[1]);
            default:
                Console.WriteLine("usage: Sytazo.Net.Examples <command> [arguments]");
                Console.WriteLine("  httpdns <host> [address ...]: resolve the host through a stand-in HttpDNS gateway that knows these addresses, connect to it on 443 and show the monitoring reports");
                Console.WriteLine("  httpdns <host> <https gateway> <access key> <secret>: resolve the host through the given gateway and connect to it on 443");
                Console.WriteLine("  qrlogin [host]: QR login v2 against the given login host, or against a stand-in whose phone side confirms");
                Console.WriteLine("  webservice <folder> [add <id> <name> <password>]: save a login in the folder's User.db, then list the saved logins");
                Console.WriteLine("  download <file> <target> [<file> <target>]...: download files from a stand-in storage service, resuming an interrupted run");
                Console.WriteLine("  upload <file>: upload the file in blocks to a stand-in storage service, which checks it");
                return 2;
        }
    }

    private const string MonitorApiKey = "example-monitor-key";

    /// <summary>
    /// Resolves the host, then connects to it on 443 through the connector, whose connection results are what the
    /// monitoring reports carry; with the stand-in gateway, they go to its monitor endpoint, which checks them.
    /// </summary>
    private static async Task<int> ResolveAsync(string host, Uri gateway, string accessKey, string secret, HttpMessageHandler? handler, HttpDnsGatewayServer? standIn = null)
    {
        var options = new HttpDnsOptions
        {
            DeviceId = Environment.MachineName,
            AppName = "Sytazo.Net.Examples",
            AccessKey = accessKey,
            Secret = secret,
            Gateways = [gateway],
            MonitorApiKey = standIn is null ? null : MonitorApiKey,
            MonitorEndpoint = standIn is null ? null : new Uri(gateway, "/api/report/Sytazo.Net.Examples/"),
        };
        // A null handler passes no HttpClient.
        await using var service = new HttpDnsService(options, handler is null ? null : new HttpClient(handler));
        service.Error += (_, e) => Console.WriteLine($"error ({e.Operation}, {e.Gateway}): {e.Exception.Message}");
        try
        {
            var resolution = await service.ResolveAsync(new DnsEndPoint(host, 443));
            Console.WriteLine(resolution.Count == 0
                ? $"{host}: no addresses (the gateway does not serve this host)"
                : $"{host}: {string.Join(", ", resolution)}");
            // An empty resolution counts as success and skips the connection and the reports.
            if (resolution.Count == 0)
                return 0;
            // Using the connector as ConnectCallback makes the TCP connection go to the
            // HttpDNS-resolved addresses, and the monitor reports on those connections.
            await using (var connector = new HttpDnsConnector(service))
            using (var http = new HttpClient(new SocketsHttpHandler { ConnectCallback = connector.ConnectAsync }) { Timeout = TimeSpan.FromSeconds(10) })
            {
                // A failed or timed-out request is only printed, so the monitoring reports are
                // still collected.
                try
                {
                    Console.WriteLine($"https://{host}/: {(int)(await http.GetAsync($"https://{host}/")).StatusCode}");
                }
                catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
                {
                    Console.WriteLine($"https://{host}/: {exception.Message}");
                }
            }
            if (standIn is null)
                return 0;
            // The monitor fetches its policy (flush every second), then reports; disposing sends what is left.
            for (var i = 0; i < 100 && standIn.Reports.IsEmpty; i++)
                await Task.Delay(50);
            // The first report is waited for at most 100 × 50 ms = 5 s. Disposing the service
            // before reading flushes the reports not yet sent.
            await service.DisposeAsync();
            Console.WriteLine($"the stand-in gateway accepted {standIn.Reports.Count} monitoring report(s):");
            // Each report's "m" array is flattened, and every metric prints its "l" fields "d" and
            // "i" and its "v" value as JSON.
            foreach (var metric in standIn.Reports.SelectMany(report => report["m"]!.AsArray()))
                Console.WriteLine($"  {metric!["l"]!["d"]} {metric["l"]!["i"]} {metric["v"]!.ToJsonString()}");
            return 0;
        }
        catch (Exception exception) when (exception is HttpRequestException or ArgumentException)
        {
            Console.WriteLine($"{host}: {exception.Message}");
            return 1;
        }
    }

    private static async Task<int> QrLoginAsync(string host, Uri? standInPhone)
    {
        // The host is given through configuration.
        var login = new QrLogin2("Sytazo.Net.Examples", configuration: new HttpServiceConfiguration { Host = host });
        var image = await login.GetLoginQrAsync();
        // A null image ends the run with 1.
        if (image is null)
        {
            Console.WriteLine("no QR code: the host gave no image with a qrkey cookie");
            return 1;
        }
        Console.WriteLine($"QR code saved to {image.FilePath} (qrkey {image.BarCode}); waiting for the scan");
        // With a user's host, BaseAddress is null, but the client is only used when standInPhone
        // is set.
        using var phone = new HttpClient { BaseAddress = standInPhone };
        // The callback can see the same state many times; the set makes it act once per state.
        var seen = new HashSet<QrCodeState>();
        var result = await login.WaitUntilUserLoggedInAsync(image.BarCode, state =>
        {
            if (!seen.Add(state))
                return;
            Console.WriteLine($"state: {state}");
            // The action ends in "?" or "&" so that "qrkey=" completes the query. Ok scans,
            // Scanned confirms as demo, and other states do nothing.
            var action = state switch { QrCodeState.Ok => "scan?", QrCodeState.Scanned => "confirm?userName=demo&", _ => null };
            if (standInPhone is not null && action is not null)
                phone.PostAsync($"app/{action}qrkey={image.BarCode}", null).Result.EnsureSuccessStatusCode();
        });
        Console.WriteLine(result.UserInfo is { } user
            ? $"logged in: {user.UserId} ({user.CnName}), phone {user.Phone}, token id {user.TokenId}"
            : $"ended: {result.State} {result.OriginInfo?.Message}");
        // Only the LoggedIn state returns 0, whatever UserInfo holds.
        return result.State == QrCodeState.LoggedIn ? 0 : 1;
    }
}
