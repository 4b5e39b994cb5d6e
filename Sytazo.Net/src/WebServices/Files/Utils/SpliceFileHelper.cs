using System.Text.RegularExpressions;

namespace Sytazo.Net.WebServices.Files.Utils;

/// <summary>
/// The pieces of a resumed download are the files beside it whose names match
/// <see cref="CommonFileHelper.GetFileNamePattern"/>, in the order they were written.
/// </summary>
internal static class SpliceFileHelper
{
    /// <summary>已下载的字节数：全部分片的长度之和。</summary>
    public static Task<long> GetDownloadedSize(DirectoryInfo directory, string filePath) =>
        Task.Run(() => GetPieces(directory, filePath).Sum(piece => piece.Length));

    /// <summary>
    /// 按写入顺序把全部分片拼成一个新分片，删除旧分片，返回新分片的路径。
    /// </summary>
    public static Task<string> SpliceFiles(DirectoryInfo directory, string filePath) => Task.Run(async () =>
    {
        var pieces = GetPieces(directory, filePath);
        var splicedPath = filePath + Guid.NewGuid() + ".tmp";
        await using (var output = File.Create(splicedPath))
        {
            foreach (var piece in pieces)
            {
                await using var input = piece.OpenRead();
                await input.CopyToAsync(output).ConfigureAwait(false);
            }
        }
        foreach (var piece in pieces)
        {
            piece.Delete();
        }
        return splicedPath;
    });

    private static List<FileInfo> GetPieces(DirectoryInfo directory, string filePath)
    {
        var pattern = CommonFileHelper.GetFileNamePattern(filePath);
        return directory.GetFiles()
            .Where(file => Regex.IsMatch(file.Name, pattern))
            .OrderBy(file => file.LastWriteTimeUtc)
            .ThenBy(file => file.Name, StringComparer.Ordinal)
            .ToList();
    }
}
