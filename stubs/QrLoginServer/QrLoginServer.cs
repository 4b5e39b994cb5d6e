// Stand-in for the QR-code login server that Sytazo.Net's QrLogin2 calls (an outside sign-in
// service). It listens on 127.0.0.1 only, over plain HTTP. The PC side: scan/qrcode issues a code
// (a QR code PNG of the qrkey, drawn by QRCoder, plus the qrkey cookie), scan/pcCheckQrcode and scan/confirmStatus long-poll its state,
// auth/checkToken trades the token for the user's record. The phone side, which a test or the
// example drives: app/scan, app/confirm and app/cancel. Codes expire after CodeLifetime.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using QRCoder;

namespace Stubs;

/// <summary>
/// Runs the login flow as an in-memory state machine per code: each issued qrkey gets a Session,
/// and the phone endpoints use Move to take it from Waiting to Scanned and on to Confirmed or
/// Cancelled, answering 410 for an unknown or expired key and 409 for a step out of order.
/// Confirming mints a token, kept in a second dictionary, which checkToken accepts only with the
/// same qrkey cookie. PC polls wake early because SetState swaps in a fresh TaskCompletionSource
/// and completes the one the waiting polls hold. StartAsync binds a free loopback port and fills
/// BaseAddress.
/// </summary>
public sealed class QrLoginServer : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly ConcurrentDictionary<string, Session> _sessions = new();
    private readonly ConcurrentDictionary<string, Session> _tokens = new();

    private QrLoginServer()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        _app = builder.Build();
        _app.MapGet("/scan/qrcode", Issue);
        _app.MapGet("/scan/pcCheckQrcode", (Delegate)Check);
        _app.MapGet("/scan/confirmStatus", (Delegate)ConfirmStatus);
        _app.MapPost("/auth/checkToken", (Delegate)CheckToken);
        _app.MapPost("/app/scan", (string qrkey) => Move(qrkey, State.Waiting, State.Scanned, null));
        _app.MapPost("/app/confirm", (string qrkey, string userName) =>
            Users.ContainsKey(userName) ? Move(qrkey, State.Scanned, State.Confirmed, userName) : Results.NotFound());
        _app.MapPost("/app/cancel", (string qrkey) => Move(qrkey, State.Scanned, State.Cancelled, null));
    }

    /// <summary>http://127.0.0.1:port/</summary>
    public Uri BaseAddress { get; private set; }

    public TimeSpan CodeLifetime { get; set; } = TimeSpan.FromMinutes(2);

    /// <summary>How long a poll waits for the code's state to change before it answers.</summary>
    public TimeSpan LongPollTimeout { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>The accounts a phone can confirm with, by user name.</summary>
    public ConcurrentDictionary<string, UserInfo> Users { get; } = new();

    public static async Task<QrLoginServer> StartAsync()
    {
        var server = new QrLoginServer();
        await server._app.StartAsync();
        server.BaseAddress = new Uri(server._app.Urls.First() + "/");
        return server;
    }

    private IResult Issue(HttpContext context, string oriSys, string? brand)
    {
        var session = new Session(Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)), oriSys, brand ?? string.Empty, DateTimeOffset.UtcNow);
        _sessions[session.Key] = session;
        context.Response.Cookies.Append("qrkey", session.Key, new CookieOptions { Path = "/", HttpOnly = true });
        return Results.File(PngByteQRCodeHelper.GetQRCode(session.Key, QRCodeGenerator.ECCLevel.M, 4), "image/png");
    }

    private async Task<IResult> Check(HttpContext context)
    {
        if (Find(context) is not { } session)
            return Status(300, "qrkey 无效");
        if (context.Request.Cookies["x-auth-app"] != session.App || (context.Request.Cookies["x-auth-brand"] ?? string.Empty) != session.Brand)
            return Status(500, "应用与二维码不符");
        if (session.State == State.Waiting)
            await session.WaitForChangeAsync(LongPollTimeout);
        return IsExpired(session) ? Status(300, "二维码已失效") : session.State switch
        {
            State.Waiting => Status(200, "等待扫码"),
            State.Scanned => Status(201, "已扫码"),
            State.Confirmed => Status(202, "已登录", session),
            _ => Status(40322, "用户已取消"),
        };
    }

    private async Task<IResult> ConfirmStatus(HttpContext context)
    {
        if (Find(context) is not { } session)
            return Status(501, "qrkey 无效");
        if (session.State == State.Scanned)
            await session.WaitForChangeAsync(LongPollTimeout);
        return IsExpired(session) ? Status(501, "二维码已失效") : session.State switch
        {
            State.Confirmed => Status(200, "已确认", session),
            State.Cancelled => Status(40322, "用户已取消"),
            _ => Status(300, "等待确认"),
        };
    }

    private async Task<IResult> CheckToken(HttpContext context)
    {
        var body = await JsonSerializer.DeserializeAsync<JsonElement>(context.Request.Body);
        var token = body.ValueKind == JsonValueKind.Object && body.TryGetProperty("token", out var value) ? value.GetString() : null;
        if (token is null || !_tokens.TryGetValue(token, out var session) || Find(context) != session)
            return Results.Json(new { statusCode = 4001, message = "token 无效" }, statusCode: StatusCodes.Status401Unauthorized);
        // The protocol spells this key with a capital U, so no camel-case policy is applied.
        return Results.Json(new { UserInfo = Users[session.UserName!], statusCode = 200, message = "ok" }, JsonSerializerOptions.Default);
    }

    private IResult Move(string qrkey, State from, State to, string? userName)
    {
        if (!_sessions.TryGetValue(qrkey, out var session) || IsExpired(session))
            return Results.StatusCode(StatusCodes.Status410Gone);
        if (session.State != from)
            return Results.Conflict();
        if (to == State.Confirmed)
        {
            session.UserName = userName;
            session.Token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            _tokens[session.Token] = session;
        }
        session.SetState(to);
        return Results.Ok();
    }

    private Session? Find(HttpContext context) =>
        context.Request.Cookies["qrkey"] is { } key && _sessions.TryGetValue(key, out var session) ? session : null;

    private bool IsExpired(Session session) =>
        session.State != State.Confirmed && DateTimeOffset.UtcNow - session.Created > CodeLifetime;

    private static IResult Status(int statusCode, string message, Session? session = null) => Results.Json(new
    {
        statusCode,
        message,
        result = string.Empty,
        token = session?.Token,
        userName = session?.UserName,
    });

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    private enum State { Waiting, Scanned, Confirmed, Cancelled }

    private sealed class Session(string key, string app, string brand, DateTimeOffset created)
    {
        private TaskCompletionSource _changed = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public string Key { get; } = key;
        public string App { get; } = app;
        public string Brand { get; } = brand;
        public DateTimeOffset Created { get; } = created;
        public State State { get; private set; }
        public string? UserName { get; set; }
        public string? Token { get; set; }

        public void SetState(State state)
        {
            State = state;
            Interlocked.Exchange(ref _changed, new(TaskCreationOptions.RunContinuationsAsynchronously)).TrySetResult();
        }

        public Task WaitForChangeAsync(TimeSpan timeout) => Task.WhenAny(Volatile.Read(ref _changed).Task, Task.Delay(timeout));
    }
}

/// <summary>An account as checkToken returns it.</summary>
public sealed class UserInfo
{
    [JsonPropertyName("resourceid")] public string ResourceId { get; init; } = string.Empty;
    [JsonPropertyName("tokenId")] public string TokenId { get; init; } = string.Empty;
    [JsonPropertyName("userName")] public string UserName { get; init; } = string.Empty;
    [JsonPropertyName("cnName")] public string CnName { get; init; } = string.Empty;
    [JsonPropertyName("photoUrl")] public string PhotoUrl { get; init; } = string.Empty;
    [JsonPropertyName("phone")] public string Phone { get; init; } = string.Empty;
    [JsonPropertyName("phoneCountryCode")] public string PhoneCountryCode { get; init; } = string.Empty;
}
