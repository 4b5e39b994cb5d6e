using System.Security.Cryptography;
using Stubs;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.BlockFile;
using Sytazo.Net.WebServices.Files.DownloadByWebClient;
using Sytazo.Net.WebServices.Files.Upload;
using Sytazo.Net.WebServices.Files.Utils;

namespace Sytazo.Net.Examples;

/// <summary>
/// Sytazo.Net's file transfer against the stand-in file storage service, started in-process on 127.0.0.1.
/// download &lt;file&gt; &lt;target&gt; [&lt;file&gt; &lt;target&gt;]...: the service serves each file from its folder and the file is
/// downloaded to the target with resume on: after an interrupted run (Ctrl+C), the part received stays beside the
/// target and the same command goes on from there. One file goes through DownloadFileWithResume, several through the list download.
/// upload &lt;file&gt;: sends the file in blocks (BlockTaskManager) and compares the server's MD5 of what it stored.
/// </summary>
internal static class FileTransferExample
{
    private const string UploadToken = "example-token";

    public static async Task<int> DownloadAsync(string[] pairs)
    {
        var servers = new Dictionary<string, FileStorageServer>();
        try
        {
            var entries = new List<DownloadFileEntry>();
            for (var i = 0; i < pairs.Length; i += 2)
            {
                var file = new FileInfo(pairs[i]);
                if (!file.Exists)
                {
                    Console.WriteLine($"no file {file.FullName}");
                    return 2;
                }
                if (!servers.TryGetValue(file.DirectoryName!, out var server))
                    servers[file.DirectoryName!] = server = await FileStorageServer.StartAsync(file.DirectoryName!, UploadToken);
                var target = Path.GetFullPath(pairs[i + 1]);
                var entry = new DownloadFileEntry
                {
                    FilePath = target, Size = file.Length, Hash = Md5(file.FullName),
                    DownloadUri = new Uri(server.BaseAddress, "files/" + Uri.EscapeDataString(file.Name)),
                };
                entries.Add(entry);
                // The parts an interrupted run left beside the target, as the handlers find them.
                var kept = await SpliceFileHelper.GetDownloadedSize(CommonFileHelper.GetTempPathDirectory(target), target);
                Console.WriteLine($"{entry.DownloadUri} -> {target}: {file.Length:N0} bytes" + (kept > 0 ? $", resuming after {kept:N0}" : ""));
            }

            // The in-process stand-in's host would take Ctrl+C for itself: here it ends the process at once, and the
            // part written so far stays beside the target for the next run.
            Console.CancelKeyPress += (_, _) =>
            {
                Console.WriteLine("interrupted: the part received stays beside the target; run the same command again to resume");
                Environment.Exit(130);
            };
            var progress = new Steps<DownloadProgress>(p => (p.CurrentProgress, p.TotalProgress));
            var result = entries.Count == 1
                ? await DownloadFileWithResumeHandler.DownloadFileWithResume(entries, progress, CancellationToken.None, resume: true)
                : await DownloadFileHandler.DownloadFileListAsync(entries, progress, CancellationToken.None, resume: true);
            if (result.Error is not null)
            {
                Console.WriteLine($"download failed: {result.Error.Message}");
                return 1;
            }
            foreach (var entry in entries)
                Console.WriteLine($"{entry.FilePath}: {new FileInfo(entry.FilePath).Length:N0} bytes, MD5 {entry.Hash} checked");
            return 0;
        }
        finally
        {
            foreach (var server in servers.Values)
                await server.DisposeAsync();
        }
    }

    public static async Task<int> UploadAsync(string file)
    {
        if (!File.Exists(file))
        {
            Console.WriteLine($"no file {Path.GetFullPath(file)}");
            return 2;
        }
        await using var storage = await FileStorageServer.StartAsync(Directory.CreateTempSubdirectory("sytazo-storage-").FullName, UploadToken);
        Console.WriteLine($"stand-in file storage {storage.BaseAddress} keeps uploads in {storage.Root}");
        var md5 = Md5(file);
        var info = new UploadFileInfo { TaskId = md5, FilePath = Path.GetFullPath(file), Key = Path.GetFileName(file), UploadToken = UploadToken };
        var handler = new UploadFileBlockHandler(storage.BaseAddress.ToString(), null!);
        var response = await handler.UploadFileBlockAsync(info, new Steps<UploadProgress>(p => (p.Uploaded, p.Total)), CancellationToken.None);
        if (!response.Success)
        {
            Console.WriteLine($"upload failed: {response.Error?.Message ?? response.StatusCode.ToString()}");
            return 1;
        }
        var stored = new FileInfo(Path.Combine(storage.Root, response.Key));
        Console.WriteLine($"the server stored {stored.FullName} ({stored.Length:N0} bytes) with MD5 {response.Hash}; the file's is {md5}");
        return response.Hash == md5 ? 0 : 1;
    }

    private static string Md5(string file)
    {
        using var stream = File.OpenRead(file);
        return Convert.ToHexStringLower(MD5.HashData(stream));
    }

    /// <summary>Prints the progress at each tenth of the total.</summary>
    private sealed class Steps<T>(Func<T, (long Done, long Total)> read) : IProgress<T>
    {
        private long _shown = -1;

        public void Report(T value)
        {
            var (done, total) = read(value);
            var tenth = total > 0 ? done * 10 / total : 0;
            if (Interlocked.Exchange(ref _shown, tenth) != tenth)
                Console.WriteLine($"  {done:N0} of {total:N0} bytes");
        }
    }
}
