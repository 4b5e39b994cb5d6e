/*
 * Tests the static Log against real files in a fresh temp folder for each configuration. Configure
 * builds a LoggerConfiguration, captures its disposer and initializes Log with it; each test then
 * writes entries and awaits NotifyAndWaitLoggerDisposedAsync before reading the files. The tests
 * check which levels land in which files, the entry format, that the last file starts empty on
 * each initialization while the all file keeps growing, size rollover with a backup count, and the
 * MAC address format.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SOLLEVO.IO.Utils;
using Xunit;

namespace Sytazo.IO.Tests
{
    // Log is static: every test that configures it lives in this one class, so they never run at once.
    public class LogTests
    {
        /// <summary>
        /// Set by the configuration's callback, so after each Initialize it refers to the logger
        /// started last.
        /// </summary>
        private ILoggerDisposer disposer;

        private string Configure(Action<LoggerConfiguration> setup = null)
        {
            // A GUID subfolder keeps each configuration's files apart, even within one test.
            var folder = Path.Combine(Path.GetTempPath(), "SytazoIOTests", Guid.NewGuid().ToString("N"));
            var configuration = new LoggerConfiguration(folder).ConfigureLoggerDisposer(d => this.disposer = d);
            setup?.Invoke(configuration);
            Log.Initialize(configuration);
            return folder;
        }

        private static string Read(string folder, string name)
        {
            var path = Path.Combine(folder, name);
            // A missing file reads as empty, so a level that wrote nothing yields "".
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public async Task EachLevelGoesToItsFilesAndBelowTheMinimumIsDropped()
        {
            // The minimum level is Information: Debug is dropped, while Info and above are
            // written.
            var folder = Configure(c => c.LogLevel = LogLevel.Information);
            Log.Debug("debug-line");
            Log.Info("info-line");
            Log.Warn("warn-line");
            Log.Error("error-line", new InvalidOperationException("boom"));
            LogService.WriteError("legacy-line", new ArgumentException("bad"));
            // The files are read only after this wait, which the logger's disposal completes.
            await this.disposer.NotifyAndWaitLoggerDisposedAsync();

            var info = Read(folder, LoggerConfiguration.LastInfoLoggerFileName);
            var message = Read(folder, LoggerConfiguration.AllMessageLoggerFileName);
            // The last-info file holds exactly one entry: a timestamp with milliseconds after a
            // comma, the level, a location ending in a line number, the text and CRLF.
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3}\]\[Info\]\[.*:\d+\] info-line\r\n$", info);
            Assert.Contains("[Warn]", message);
            Assert.Contains("error-line System.InvalidOperationException: boom", message);
            Assert.Contains("legacy-line System.ArgumentException: bad", message);
            // The all-message file takes Warn and Error entries, including LogService's, but not
            // Info.
            Assert.DoesNotContain("info-line", message);
            Assert.DoesNotContain("debug-line", info + message);
            // Nothing was logged as fatal, so that file is absent or empty.
            Assert.Equal("", Read(folder, LoggerConfiguration.AllFatalLoggerFileName));

            // A second configuration, in a new folder and with minimum Error, must keep Info out
            // of the info file.
            var errorsOnly = Configure(c => c.LogLevel = LogLevel.Error);
            Log.Info("quiet");
            Log.Error("loud");
            await this.disposer.NotifyAndWaitLoggerDisposedAsync();
            Assert.Contains("loud", Read(errorsOnly, LoggerConfiguration.AllMessageLoggerFileName));
            Assert.DoesNotContain("quiet", Read(errorsOnly, LoggerConfiguration.AllInfoLoggerFileName));
        }

        [Fact]
        public async Task LastFileStartsEmptyEachRunWhileAllFileAccumulates()
        {
            var folder = Configure();
            Log.Info("first run");
            await this.disposer.NotifyAndWaitLoggerDisposedAsync();

            var dispatched = 0;
            // Same folder, a new Initialize and a dispatcher that counts how often writes are
            // handed to it.
            Log.Initialize(new LoggerConfiguration(folder)
            {
                LogWriterThreadDispatcher = new CountingDispatcher(() => dispatched++),
            }.ConfigureLoggerDisposer(d => this.disposer = d));
            Log.Info("second run");
            await this.disposer.NotifyAndWaitLoggerDisposedAsync();

            Assert.DoesNotContain("first run", Read(folder, LoggerConfiguration.LastInfoLoggerFileName));
            Assert.Contains("second run", Read(folder, LoggerConfiguration.LastInfoLoggerFileName));
            var all = Read(folder, LoggerConfiguration.AllInfoLoggerFileName);
            Assert.Matches("(?s)first run.*second run", all);
            // At least one write went through the custom dispatcher.
            Assert.True(dispatched > 0);
        }

        [Fact]
        public async Task AllFileRollsOverAtTheSizeLimitKeepingTheBackupCount()
        {
            var folder = Configure(c =>
            {
                // With a 100-byte limit every 120-character entry overflows the file; after four
                // batches with two backups kept, .1 holds batch 3, .2 holds batch 2, and the older
                // ones are gone.
                c.DefaultMaximumFileSize = 100;
                c.DefaultMaxSizeRollBackups = 2;
            });
            for (var i = 0; i < 4; i++)
            {
                Log.Info($"batch {i} " + new string('x', 120));
                // Awaiting disposal after each batch lets that batch's write finish before the
                // next begins.
                await this.disposer.NotifyAndWaitLoggerDisposedAsync();
            }

            var all = Path.Combine(folder, LoggerConfiguration.AllInfoLoggerFileName);
            Assert.False(File.Exists(all));
            Assert.Contains("batch 3", File.ReadAllText(all + ".1"));
            Assert.Contains("batch 2", File.ReadAllText(all + ".2"));
            Assert.False(File.Exists(all + ".3"));
            Assert.Contains("batch 3", Read(folder, LoggerConfiguration.LastInfoLoggerFileName));
        }

        [Fact]
        public void MacIsTwelveHexDigitsOrEmpty()
        {
            // GetMac may return null, and null and an empty string both pass; otherwise the result
            // must be twelve upper-case hex digits without separators.
            Assert.Matches(new Regex("^([0-9A-F]{12})?$"), SystemInfoUtil.GetMac() ?? "");
        }

        /// <summary>
        /// Counts each dispatch, then runs the write on the thread pool and returns that task.
        /// </summary>
        private class CountingDispatcher : ILogWriterThreadDispatcher
        {
            private readonly Action onDispatch;
            public CountingDispatcher(Action onDispatch) => this.onDispatch = onDispatch;

            public Task Dispatch(Func<Task> writeLog)
            {
                this.onDispatch();
                return Task.Run(writeLog);
            }
        }
    }
}
