/*
 * Tests the HttpDns client, service and connector against a local gateway stub. The stub serves
 * configured records, counts resolve requests, collects monitor reports and refuses a wrong
 * secret. The service is checked for case-insensitive caching, the order of returned addresses,
 * and failing over between gateways with an Error event. The connector, plugged into
 * SocketsHttpHandler, is checked for skipping a refused address and reporting per-address metrics
 * to the monitor endpoint.
 */
using System.Net;
using System.Net.Sockets;
using Stubs;
using Sytazo.Net.HttpDns;

namespace Sytazo.Net.Tests;

public class HttpDnsTests
{
    /// <summary>
    /// Shared options for the service tests, with monitoring turned off. Only the connector test
    /// sets up a monitor.
    /// </summary>
    private static HttpDnsOptions Options(params Uri[] gateways) => new()
    {
        DeviceId = "device-1",
        AppName = "whiteboard",
        AccessKey = "ak",
        Secret = "secret",
        Gateways = gateways,
        EnableMonitoring = false,
    };

    /// <summary>
    /// Returns a port that was free a moment ago and has nothing listening once the listener stops,
    /// so connecting to it is refused. The upload failover test uses it too.
    /// </summary>
    internal static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task ResolvesThroughGatewayAndCachesForTheTtl()
    {
        await using var gateway = await HttpDnsGatewayServer.StartAsync("ak", "secret");
        gateway.Records["app.test"] = [IPAddress.Parse("127.0.0.5"), IPAddress.Parse("::1"), IPAddress.Parse("127.0.0.6")];
        // The handler trusts the stub's certificate, since the gateway is reached over its own
        // base address.
        await using var service = new HttpDnsService(Options(gateway.BaseAddress), new HttpClient(gateway.CreateTrustingHandler()));

        var first = await service.ResolveAsync(new DnsEndPoint("App.Test", 443));
        // Differs from the first lookup only in case and still hits the cache.
        var second = await service.ResolveAsync(new DnsEndPoint("app.test", 443));

        // IPv4 first, the families interleaved, in the gateway's order.
        Assert.Equal(["127.0.0.5", "::1", "127.0.0.6"], first.Select(a => a.ToString()));
        Assert.Equal(first.Addresses, second.Addresses);
        Assert.Equal(2, gateway.ResolveRequests); // one A and one AAAA query; the second resolve is cached
    }

    [Fact]
    public async Task GatewayRefusals_ForbiddenHostIsEmpty_BadSignatureThrows()
    {
        await using var gateway = await HttpDnsGatewayServer.StartAsync("ak", "secret");
        using var http = new HttpClient(gateway.CreateTrustingHandler());

        using var client = new HttpDnsClient("ak", "secret", http, gateway.BaseAddress);
        // A domain the gateway has no record for resolves to no addresses rather than throwing.
        var forbidden = await client.ResolveAsync("not-listed.test");
        Assert.Empty(forbidden.Addresses);

        using var wrongSecret = new HttpDnsClient("ak", "other", http, gateway.BaseAddress);
        // Signing with the wrong secret fails with 401, surfaced as an HttpRequestException that
        // carries the status code.
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => wrongSecret.ResolveAsync("not-listed.test"));
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }

    [Fact]
    public async Task FailsOverToTheNextGatewayAndKeepsUsingIt()
    {
        await using var gateway = await HttpDnsGatewayServer.StartAsync("ak", "secret");
        gateway.Records["a.test"] = [IPAddress.Parse("127.0.0.7")];
        gateway.Records["b.test"] = [IPAddress.Parse("127.0.0.8")];
        // A gateway on a closed port, listed before the working one.
        var down = new Uri($"https://127.0.0.1:{ClosedPort()}/");
        await using var service = new HttpDnsService(Options(down, gateway.BaseAddress), new HttpClient(gateway.CreateTrustingHandler()));
        var errors = new List<HttpDnsErrorEventArgs>();
        // The handler locks the list in case Error is raised on another thread.
        service.Error += (_, e) => { lock (errors) errors.Add(e); };

        var a = await service.ResolveAsync(new DnsEndPoint("a.test", 80, AddressFamily.InterNetwork));
        var b = await service.ResolveAsync(new DnsEndPoint("b.test", 80, AddressFamily.InterNetwork));

        Assert.Equal("127.0.0.7", Assert.Single(a).ToString());
        Assert.Equal("127.0.0.8", Assert.Single(b).ToString());
        var error = Assert.Single(errors); // b.test went straight to the gateway that answered
        // The single error names the dead gateway and the domain whose lookup hit it.
        Assert.Equal(down, error.Gateway);
        Assert.Equal("a.test", error.Domain);
    }

    [Fact]
    public async Task ConnectorReachesTheResolvedListener_SkipsADeadAddress_AndReportsIt()
    {
        // The third argument is the monitor key that report requests must carry.
        await using var gateway = await HttpDnsGatewayServer.StartAsync("ak", "secret", "monitor-key");
        await using var files = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        await File.WriteAllTextAsync(Path.Combine(files.Root, "hello.txt"), "hello through httpdns");
        // Nothing listens on 127.0.0.2, so the first address is refused.
        gateway.Records["download.test"] = [IPAddress.Parse("127.0.0.2"), IPAddress.Parse("127.0.0.1")];
        var options = new HttpDnsOptions
        {
            DeviceId = "device-1", AppName = "whiteboard", AccessKey = "ak", Secret = "secret",
            Gateways = [gateway.BaseAddress],
            MonitorApiKey = "monitor-key",
            MonitorEndpoint = new Uri(gateway.BaseAddress, "/api/report/whiteboard/"),
        };
        var service = new HttpDnsService(options, new HttpClient(gateway.CreateTrustingHandler()));
        await using var connector = new HttpDnsConnector(service);
        // The connector opens every socket for this HttpClient, so the host name is looked up
        // through HttpDns instead of the system resolver.
        using var http = new HttpClient(new SocketsHttpHandler { ConnectCallback = connector.ConnectAsync });

        // The port is taken from the file server; only the host name goes through the gateway's
        // records.
        var body = await http.GetStringAsync($"http://download.test:{files.BaseAddress.Port}/files/hello.txt");
        var next = await service.ResolveAsync(new DnsEndPoint("download.test", files.BaseAddress.Port));
        // The monitor fetches its policy (flush every second) and then reports.
        for (var i = 0; i < 100 && gateway.Reports.IsEmpty; i++)
            await Task.Delay(50);
        // Disposed before the asserts; the reports checked below are those the gateway received by
        // then.
        await service.DisposeAsync();

        Assert.Equal("hello through httpdns", body);
        // The refused address backs off; the one that answered is offered first.
        Assert.Equal(["127.0.0.1", "127.0.0.2"], next.Select(a => a.ToString()));
        // The recommended address is the one that answered, the loopback address.
        Assert.Equal(IPAddress.Loopback, next.RecommendedAddress);
        // Flattens the metrics of all reports, then picks each metric by the address it names.
        var metrics = gateway.Reports.SelectMany(r => r!["m"]!.AsArray()).ToList();
        var dead = Assert.Single(metrics, m => (string?)m!["l"]!["i"] == "127.0.0.2")!;
        var live = Assert.Single(metrics, m => (string?)m!["l"]!["i"] == "127.0.0.1")!;
        // The refused address has one failure counted; the address that answered has one under
        // "fo".
        Assert.Equal(1, (int)dead["v"]!["fail"]!);
        Assert.Equal(1, (int)live["v"]!["fo"]!);
        Assert.Equal("download.test", (string?)live["l"]!["d"]);
    }
}
