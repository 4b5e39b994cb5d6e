/*
 * Runs the download, resume and block-upload handlers against a local file storage stub over HTTP.
 * Random content is used so that byte comparisons and MD5 hashes catch any mix-up of data. The
 * download tests cover resuming from leftover .tmp files, a failed hash check, progress across a
 * file list, and cancellation against a listener that never answers. The upload tests cover block
 * progress, a refused token, and moving to a backup host through a filter that records each failed
 * url. Progress callbacks go through SyncProgress so that each report is seen the moment it is
 * made.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Stubs;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices.BlockFile;
using Sytazo.Net.WebServices.Files.Download;
using Sytazo.Net.WebServices.Files.DownloadByWebClient;
using Sytazo.Net.WebServices.Files.Upload;

namespace Sytazo.Net.Tests;

public class FileTransferTests
{
    /// <summary>
    /// Calls report directly on whatever thread reports. Progress&lt;T&gt; would instead post to
    /// the captured context, so with this class values can also arrive concurrently.
    /// </summary>
    private sealed class SyncProgress<T>(Action<T> report) : IProgress<T>
    {
        public void Report(T value) => report(value);
    }

    private static byte[] RandomBytes(int length) => RandomNumberGenerator.GetBytes(length);

    /// <summary>
    /// Raises target to value if value is larger, without a lock. It rereads target and tries
    /// CompareExchange until the swap succeeds or target already holds at least value. Example:
    /// target 150 000 and value 300 000 swap on the first try unless another report changed target
    /// in between; then the loop rereads.
    /// </summary>
    private static void InterlockedMax(ref long target, long value)
    {
        for (long seen = Interlocked.Read(ref target); seen < value; seen = Interlocked.Read(ref target))
            if (Interlocked.CompareExchange(ref target, value, seen) == seen) return;
    }

    [Fact]
    public async Task ResumedDownloadContinuesFromThePartialFileAndChecksTheHash()
    {
        var content = RandomBytes(300_000);
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        await File.WriteAllBytesAsync(Path.Combine(server.Root, "data.bin"), content);
        var target = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.bin");
        // An earlier attempt left the first 100 000 bytes.
        await File.WriteAllBytesAsync(target + Guid.NewGuid() + ".tmp", content[..100_000]);
        // Size and Hash describe the whole 300 000-byte file, not just the part still missing.
        var entry = new DownloadFileEntry
        {
            FilePath = target, Size = content.Length, Hash = Convert.ToHexString(MD5.HashData(content)),
            DownloadUri = new Uri(server.BaseAddress, "files/data.bin"),
        };
        // Largest CurrentProgress seen so far; it changes only through InterlockedMax.
        long most = 0;

        // WebClient raises progress on pool threads, so reports can land out of order or after the download returns.
        var result = await DownloadFileHandler.DownloadFileListAsync([entry], new SyncProgress<DownloadProgress>(p => InterlockedMax(ref most, p.CurrentProgress)), default, resume: true);
        // Gives late reports up to five seconds to reach the full size. The wait's result is
        // ignored, so a shortfall shows up in the equality check below.
        SpinWait.SpinUntil(() => Interlocked.Read(ref most) >= content.Length, 5000);

        Assert.Null(result.Error);
        Assert.Equal(content, await File.ReadAllBytesAsync(target));
        Assert.Equal(content.Length, Interlocked.Read(ref most)); // only the missing 200 000 bytes came over the wire
        // The leftover .tmp file is gone and only data.bin is left in the folder.
        Assert.Single(Directory.GetFiles(Path.GetDirectoryName(target)!));
    }

    [Fact]
    public async Task DownloadWithAWrongHashFailsAndLeavesNoFile()
    {
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        await File.WriteAllBytesAsync(Path.Combine(server.Root, "data.bin"), RandomBytes(1000));
        var target = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.bin");
        var entry = new DownloadFileEntry { FilePath = target, Size = 1000, Hash = new string('0', 32), DownloadUri = new Uri(server.BaseAddress, "files/data.bin") };

        var result = await DownloadFileHandler.DownloadFileListAsync([entry], new SyncProgress<DownloadProgress>(_ => { }), default);

        // The failed hash check surfaces as an InvalidOperationException in result.Error, and no
        // file, partial or final, is left in the folder.
        Assert.IsType<InvalidOperationException>(result.Error);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(target)!));
    }

    [Fact]
    public async Task ResumedUnitDownloadKeepsTheBytesTheTmpFileAlreadyHolds()
    {
        var content = RandomBytes(300_000);
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        await File.WriteAllBytesAsync(Path.Combine(server.Root, "data.bin"), content);
        var target = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.bin");
        // Unlike the file-list leftovers, this .tmp name has no Guid in it.
        await File.WriteAllBytesAsync(target + ".tmp", content[..100_000]);

        // The 100 000 matches the length of the .tmp file written above.
        var result = await UnitFileDownloadUtility.DownloadFile(new Uri(server.BaseAddress, "files/data.bin").ToString(), null, null, target,
            100_000, new SyncProgress<DownloadProgress>(_ => { }), default, new HttpRequest());

        Assert.Null(result.Exception);
        Assert.Equal(content, await File.ReadAllBytesAsync(target));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ProgressOfAFileListCountsTheFilesAlreadyDone(bool resume)
    {
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Two files of 100 000 bytes each, 200 000 bytes in all.
        var entries = new[] { "one.bin", "two.bin" }.Select(name =>
        {
            File.WriteAllBytes(Path.Combine(server.Root, name), RandomBytes(100_000));
            return new DownloadFileEntry { FilePath = Path.Combine(dir, name), Size = 100_000, DownloadUri = new Uri(server.BaseAddress, "files/" + name) };
        }).ToList();
        var seen = new ConcurrentBag<long>();

        // resume comes from the theory data, so both the plain path and the resuming path must
        // carry the running total.
        var result = await DownloadFileHandler.DownloadFileListAsync(entries, new SyncProgress<DownloadProgress>(p => seen.Add(p.CurrentProgress)), default, resume);

        Assert.Null(result.Error);
        // A file's own progress never passes 100 000, so a value between 100 000 and 200 000 is
        // only possible if the first file's bytes were added to the second file's progress.
        Assert.Contains(seen, p => p is > 100_000 and < 200_000); // the second file counts on from the first
    }

    [Fact]
    public async Task ResumeGoesOnAfterACompleteFirstFileAndCountsIt()
    {
        var one = RandomBytes(100_000);
        var two = RandomBytes(100_000);
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        // Only two.bin is on the server, so the run can succeed only if one.bin is taken from its
        // complete .tmp file.
        await File.WriteAllBytesAsync(Path.Combine(server.Root, "two.bin"), two);
        var dir = Directory.CreateTempSubdirectory().FullName;
        // An earlier run finished one.bin and left the first 40 000 bytes of two.bin.
        await File.WriteAllBytesAsync(Path.Combine(dir, "one.bin" + Guid.NewGuid() + ".tmp"), one);
        await File.WriteAllBytesAsync(Path.Combine(dir, "two.bin" + Guid.NewGuid() + ".tmp"), two[..40_000]);
        // Builds an entry whose Hash is the lower-case hex MD5 of the expected content.
        FileEntry Entry(string name, byte[] content) => new()
        {
            FilePath = Path.Combine(dir, name), Size = content.Length, Hash = Convert.ToHexStringLower(MD5.HashData(content)),
            DownloadUri = new Uri(server.BaseAddress, "files/" + name),
        };
        var seen = new ConcurrentBag<long>();

        // Progress should reach 200 000: 100 000 for one.bin, 40 000 already held in two.bin's
        // .tmp file and 60 000 fetched.
        var result = await DownloadFileWithResumeHandler.DownloadFileWithResume([Entry("one.bin", one), Entry("two.bin", two)],
            new SyncProgress<DownloadProgress>(p => seen.Add(p.CurrentProgress)), default, resume: true);

        Assert.Null(result.Error);
        Assert.Equal(one, await File.ReadAllBytesAsync(Path.Combine(dir, "one.bin")));
        Assert.Equal(two, await File.ReadAllBytesAsync(Path.Combine(dir, "two.bin")));
        Assert.True(seen.Max() >= 200_000); // counts on from one.bin and the 40 000 bytes kept
    }

    [Fact]
    public async Task CancellingADownloadFromAStalledServerReturns()
    {
        using var stalled = new TcpListener(IPAddress.Loopback, 0); // takes the connection and never answers
        stalled.Start();
        var entry = new DownloadFileEntry
        {
            FilePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.bin"), Size = 1000,
            DownloadUri = new Uri($"http://127.0.0.1:{((IPEndPoint)stalled.LocalEndpoint).Port}/files/data.bin"),
        };
        // Cancels after 300 ms, while the request is still waiting on the silent listener.
        using var cancel = new CancellationTokenSource(300);

        var download = DownloadFileWithResumeHandler.DownloadFileWithResume([entry], new SyncProgress<DownloadProgress>(_ => { }), cancel.Token, resume: false);

        // WhenAny returns the download only if it ends within 10 seconds. Otherwise the delay wins
        // and the assertion fails instead of the test hanging.
        Assert.Same(download, await Task.WhenAny(download, Task.Delay(10_000)));
        // Cancellation comes back through the result's Cancelled flag; awaiting the task does not
        // throw.
        Assert.True((await download).Cancelled);
    }

    [Fact]
    public async Task UploadsAFileInBlocks()
    {
        var content = RandomBytes(200_000);
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "token-1");
        var source = Path.Combine(Directory.CreateTempSubdirectory().FullName, "board.enbx");
        await File.WriteAllBytesAsync(source, content);
        var uploaded = new List<long>();
        // No backup filter is passed.
        var handler = new UploadFileBlockHandler(server.BaseAddress.ToString(), null!);

        // 64 KiB blocks split 200 000 bytes into three full blocks and a last one of 3 392 bytes.
        // That gives the uploaded totals 65 536, 131 072, 196 608 and 200 000 checked below.
        var info = new UploadFileInfo { TaskId = "task-1", FilePath = source, Key = "board.enbx", UploadToken = "token-1", BlockSize = 64 * 1024 };
        var response = await handler.UploadFileBlockAsync(info, new SyncProgress<UploadProgress>(p => uploaded.Add(p.Uploaded)), default);
        // An upload with a wrong token and no progress reporter; it must fail and create no file.
        var refused = await handler.UploadFileBlockAsync(
            new UploadFileInfo { TaskId = "task-2", FilePath = source, Key = "other.enbx", UploadToken = "wrong" }, null!, default);

        Assert.True(response.Success);
        Assert.Equal(Convert.ToHexStringLower(MD5.HashData(content)), response.Hash);
        Assert.Equal(content, await File.ReadAllBytesAsync(Path.Combine(server.Root, "board.enbx")));
        Assert.Equal([65536, 131072, 196608, 200000], uploaded);
        Assert.False(refused.Success);
        Assert.False(File.Exists(Path.Combine(server.Root, "other.enbx")));
    }

    /// <summary>
    /// Test filter that is also its own handler. It never offers a backup up front. On each failure
    /// it records the url and sets BackupHost, and it returns true only if that context had no
    /// backup host yet, so each request gets one retry on the backup.
    /// </summary>
    private sealed class BackupFilter(string backupHost) : IHttpRequestHostBackupFilter, IHttpRequestHostBackupHandler
    {
        public List<string> Failed { get; } = new();

        public IHttpRequestHostBackupHandler BuildHandler(HttpRequestHostBackupContext context) => this;

        public Task<bool> TryGetBackupContext(HttpRequestHostBackupContext context) => Task.FromResult(false);

        public Task<bool> TryGetNextBackupContext(HttpWebResponseWrapper response, HttpRequestHostBackupContext context)
        {
            Failed.Add(context.Url);
            var next = context.BackupHost is null;
            context.BackupHost = backupHost;
            return Task.FromResult(next);
        }
    }

    [Fact]
    public async Task UploadMovesToTheBackupHostWhenTheHostIsDown()
    {
        await using var server = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory().FullName, "t");
        var source = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.bin");
        await File.WriteAllBytesAsync(source, RandomBytes(10));
        // The backup host is the stub server's host and port, while the handler's base address
        // points at a port nothing listens on.
        var filter = new BackupFilter(server.BaseAddress.Authority);
        var handler = new UploadFileBlockHandler($"http://127.0.0.1:{HttpDnsTests.ClosedPort()}/", filter);

        var response = await handler.UploadFileBlockAsync(new UploadFileInfo { TaskId = "a", FilePath = source, Key = "a.bin", UploadToken = "t" }, null!, default);

        Assert.True(response.Success);
        Assert.Equal(2, filter.Failed.Count); // the block and the join each failed once on the dead host
        Assert.True(File.Exists(Path.Combine(server.Root, "a.bin")));
    }
}
