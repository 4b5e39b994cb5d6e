/*
 * Checks once whether VMR9 playback works, by opening a bundled test clip in a MediaUriElement and
 * waiting on a dispatcher operation. The given URI is used only if the clip is missing. The
 * operation resolves when the media opens, when it fails, or after two seconds. The outcome is
 * cached in a static nullable flag.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Windows.Media.Controls;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Media.AV_;

/// <summary>
/// Video 和 音频 的工具类
/// </summary>
public class VideoHelper
{
    private static bool? _canUseVmr9;

    private const string TestFile = "Vmr9Test\\Test.mp4";
    private static readonly object ReportLock = new();

    private static void ReportResult(Action<Exception?> reportResult)
    {
        // Open, failure and timeout all report here; only the first one completes the operation,
        // and later calls return without reporting.
        lock(ReportLock)
        {
            if(_resolved)
                return;
            _resolved = true;
        }
        reportResult(null);
    }

    private static bool _resolved;

    /// <summary>
    /// 可以使用 vmr9
    /// </summary>
    public static bool CanUseVmr9(Uri uri)
    {
        if(_canUseVmr9 != null)
            return _canUseVmr9.Value;
        // Set to false before probing, so a second call returns false at once instead of probing
        // again; only MediaOpened sets it to true.
        _canUseVmr9 = false;

        var op = DispatcherAsyncOperation.Create(out var reportResult);
        var player = new MediaUriElement();
        player.MediaFailed += (s, e) =>
        {
            Log.Error("Vmr9 Error", e.Exception);
            ReportResult(reportResult);
        };
        player.MediaOpened += (s, e) =>
        {
            Log.Info("Vmr9 test normal!");
            _canUseVmr9 = true;
            ReportResult(reportResult);
        };
        // Timeout fallback: if nothing has reported after 2000 ms, the probe resolves with the
        // flag still false.
        Task.Run(async () =>
        {
            await Task.Delay(2000);
            ReportResult(reportResult);
        });
        var testFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, TestFile);
        if(!File.Exists(testFile))
        {
            Log.Error($"检测到‘{TestFile}’文件丢失;" + testFile);
        }
        
        player.Source = File.Exists(testFile) ? new Uri(testFile) : uri;
        op.GetResult();
        player.Close();
        return _canUseVmr9 is true;
    }
}
