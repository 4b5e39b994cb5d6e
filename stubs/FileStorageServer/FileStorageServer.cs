// Stand-in for the file storage service (download CDN and block upload) that Sytazo.Net's
// download and upload helpers call. It listens on 127.0.0.1 only, over plain HTTP, and keeps its
// files in one folder: files/{name} serves them with byte ranges; mkblk/{length} takes one block and
// answers its ctx; mkfile/{size}/key/{urlsafe base64 key} joins the listed blocks into the file
// {key}. Upload requests must carry "Authorization: UpToken {UploadToken}".
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs;

public sealed class FileStorageServer : IAsyncDisposable
{
    /// <summary>Status the storage service answers when the key is taken.</summary>
    private const int FileAlreadyExists = 614;

    private readonly WebApplication _app;
    private readonly ConcurrentDictionary<string, byte[]> _blocks = new();

    private FileStorageServer(string root, string uploadToken)
    {
        Root = Directory.CreateDirectory(root).FullName;
        UploadToken = uploadToken;
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        _app = builder.Build();
        _app.MapGet("/files/{name}", (string name) =>
            PathOf(name) is { } path && File.Exists(path)
                ? Results.File(path, "application/octet-stream", enableRangeProcessing: true)
                : Results.NotFound());
        _app.MapPost("/mkblk/{length:int}", MakeBlock);
        _app.MapPost("/mkfile/{size:long}/key/{key}", MakeFile);
    }

    /// <summary>The folder whose files are served and where uploads are stored.</summary>
    public string Root { get; }

    private string UploadToken { get; }

    /// <summary>http://127.0.0.1:port/</summary>
    public Uri BaseAddress { get; private set; }

    public static async Task<FileStorageServer> StartAsync(string root, string uploadToken)
    {
        var server = new FileStorageServer(root, uploadToken);
        await server._app.StartAsync();
        server.BaseAddress = new Uri(server._app.Urls.First() + "/");
        return server;
    }

    private async Task<IResult> MakeBlock(HttpContext context, int length)
    {
        if (!IsAuthorized(context))
            return Results.Unauthorized();
        using var body = new MemoryStream();
        await context.Request.Body.CopyToAsync(body);
        if (body.Length != length)
            return Results.BadRequest("block length does not match");
        var block = body.ToArray();
        var ctx = Convert.ToBase64String(SHA256.HashData(block)).Replace('+', '-').Replace('/', '_');
        _blocks[ctx] = block;
        return Results.Json(new { ctx, offset = block.Length });
    }

    private async Task<IResult> MakeFile(HttpContext context, long size, string key)
    {
        if (!IsAuthorized(context))
            return Results.Unauthorized();
        var name = Encoding.UTF8.GetString(Convert.FromBase64String(key.Replace('-', '+').Replace('_', '/')));
        if (PathOf(name) is not { } path)
            return Results.BadRequest("invalid key");
        var contexts = (await new StreamReader(context.Request.Body).ReadToEndAsync()).Split(',');
        if (contexts.Any(ctx => !_blocks.ContainsKey(ctx)))
            return Results.BadRequest("unknown ctx");
        var content = contexts.SelectMany(ctx => _blocks[ctx]).ToArray();
        if (content.Length != size)
            return Results.BadRequest("file size does not match");
        if (File.Exists(path))
            return Results.StatusCode(FileAlreadyExists);
        await File.WriteAllBytesAsync(path, content);
        return Results.Json(new { key = name, hash = Convert.ToHexStringLower(MD5.HashData(content)) });
    }

    private bool IsAuthorized(HttpContext context) =>
        context.Request.Headers.Authorization == "UpToken " + UploadToken;

    /// <summary>A plain file name inside Root; null for anything that would leave it.</summary>
    private string? PathOf(string name) =>
        name.Length > 0 && name == Path.GetFileName(name) && name is not "." and not ".." ? Path.Combine(Root, name) : null;

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
