// Stand-in for the HttpDNS gateway and the monitoring server that Sytazo.Net calls (the real ones
// are outside services). It listens on 127.0.0.1 only, over HTTPS with a self-signed certificate made
// at start, checks the HMAC signature of each resolve request, answers from its own record table
// (hosts outside it get 403, as a whitelist does) and checks and keeps the monitoring reports.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs;

public sealed class HttpDnsGatewayServer : IAsyncDisposable
{
    private readonly WebApplication _app;
    private int _resolveRequests;

    private HttpDnsGatewayServer(string accessKey, string secret, string monitorApiKey)
    {
        AccessKey = accessKey;
        Secret = secret;
        MonitorApiKey = monitorApiKey;
        Certificate = CreateCertificate();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(Certificate)));
        _app = builder.Build();
        _app.MapGet("/dns/resolve", Resolve);
        _app.MapGet("/api/sampling/{app}", Sampling);
        _app.MapPost("/api/report/{app}/", (Delegate)Report);
    }

    public string AccessKey { get; }
    public string Secret { get; }
    private string MonitorApiKey { get; }
    private X509Certificate2 Certificate { get; }

    /// <summary>https://127.0.0.1:port/</summary>
    public Uri BaseAddress { get; private set; }

    /// <summary>The hosts the gateway answers for, with their addresses of both families.</summary>
    public ConcurrentDictionary<string, IPAddress[]> Records { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The monitoring reports received, as posted.</summary>
    public ConcurrentQueue<JsonNode> Reports { get; } = new();

    public int ResolveRequests => Volatile.Read(ref _resolveRequests);

    public static async Task<HttpDnsGatewayServer> StartAsync(string accessKey, string secret, string monitorApiKey = "")
    {
        var server = new HttpDnsGatewayServer(accessKey, secret, monitorApiKey);
        await server._app.StartAsync();
        server.BaseAddress = new Uri(server._app.Urls.First() + "/");
        return server;
    }

    /// <summary>A handler that trusts this server's certificate (and only it).</summary>
    public SocketsHttpHandler CreateTrustingHandler()
    {
        var thumbprint = Certificate.GetCertHashString();
        return new SocketsHttpHandler
        {
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, _) => certificate?.GetCertHashString() == thumbprint
            }
        };
    }

    private IResult Resolve(HttpContext context)
    {
        Interlocked.Increment(ref _resolveRequests);
        var headers = context.Request.Headers;
        var date = headers.Date.ToString();
        var query = context.Request.QueryString.Value?.TrimStart('?') ?? string.Empty;
        var expected = Convert.ToBase64String(HMACSHA256.HashData(
            Encoding.UTF8.GetBytes(Secret),
            Encoding.UTF8.GetBytes($"GET\n/dns/resolve\n{query}\n{AccessKey}\n{date}\n")));
        if (headers["X-HMAC-ACCESS-KEY"] != AccessKey
            || headers["X-HMAC-ALGORITHM"] != "hmac-sha256"
            || !DateTimeOffset.TryParseExact(date, "R", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var sent)
            || Math.Abs((DateTimeOffset.UtcNow - sent).TotalMinutes) > 5
            || !CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(headers["X-HMAC-SIGNATURE"].ToString())))
        {
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        }

        var type = context.Request.Query["type"].ToString();
        var family = type switch { "1" => AddressFamily.InterNetwork, "28" => AddressFamily.InterNetworkV6, _ => AddressFamily.Unknown };
        if (family == AddressFamily.Unknown)
        {
            return Results.BadRequest();
        }
        if (!Records.TryGetValue(context.Request.Query["host"].ToString(), out var addresses))
        {
            return Results.StatusCode(StatusCodes.Status403Forbidden);
        }
        return Results.Json(new
        {
            r = addresses.Where(address => address.AddressFamily == family).Select(address => address.ToString()),
            t = 60, // seconds the answer may be cached
            c = int.Parse(type, CultureInfo.InvariantCulture),
        });
    }

    private IResult Sampling(HttpContext context)
    {
        if (!IsMonitorClient(context))
        {
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        }
        // Reporting on, policy refreshed every minute, flushed every second.
        return Results.Json(new { r = true, rf = 60, fi = 1, bs = 50 });
    }

    private async Task<IResult> Report(HttpContext context)
    {
        if (!IsMonitorClient(context))
        {
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        }
        var report = await JsonNode.ParseAsync(context.Request.Body);
        var metrics = report?["m"] as JsonArray;
        if (report?["g"]?["d"] is null || report["g"]?["a"] is null || metrics is null
            || metrics.Any(metric => metric?["l"]?["d"] is null || metric["l"]?["i"] is null || metric["v"]?["req"] is null))
        {
            return Results.BadRequest();
        }
        Reports.Enqueue(report);
        return Results.Ok();
    }

    private bool IsMonitorClient(HttpContext context) =>
        MonitorApiKey.Length > 0
        && context.Request.Headers["x-vigil-api-key"] == MonitorApiKey
        && !string.IsNullOrWhiteSpace(context.Request.Headers["x-device-id"]);

    private static X509Certificate2 CreateCertificate()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
        Certificate.Dispose();
    }
}
