/*
 * Runs the analytics SDK against a local server that the tests reach as the HTTP proxy. Each test
 * makes the SDK post, either through a new analytics object or through the static service, and
 * then reads what the server got from its Received queue through Next, which matches on the
 * request path. The constructor points the process-wide default proxy at this instance's server
 * and empties the cache folder, so no test sees cache files left by an earlier one. Dispose stops
 * the server. Offline posting is made by pointing the proxy at a port that has just been closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Briviro.AnalyticsServer;
using Briviro.Utils;
using Xunit;

namespace Briviro.Tests
{
    /// <summary>
    /// The SDK posts to the analytics stand-in, reached as the HTTP proxy. Under Mono the Header's background
    /// screen-size read fails (no WPF); the test host runs with the legacy unhandled-exception policy, so
    /// that failure does not end the run. The tests share the cache folder, so they stay in one class.
    /// </summary>
    public class BriviroTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server. The
        /// constructor reads the server's Port.
        /// </summary>
        private readonly AnalyticsServer.AnalyticsServer _server = new AnalyticsServer.AnalyticsServer();

        /// <summary>
        /// The Guid in the folder name gives every run a cache folder of its own, so files from
        /// earlier runs are never found there.
        /// </summary>
        static BriviroTests()
        {
            // Keeps the cache and channel folders (AppData on Mono) away from the user's own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "briviro-tests-" + Guid.NewGuid().ToString("N")));
        }

        public BriviroTests()
        {
            // The default proxy is static and one test points it elsewhere, so it is reset to this
            // instance's server before every test.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
            // Only files are removed, not subfolders. The cache tests count files, so they must
            // start from an empty folder.
            foreach (var file in Directory.GetFiles(AppPath.UserAnalyzeFolder)) File.Delete(file);
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Every test uses the app key "key", which EventsAreBatchedAndPosted reads back from the
        /// posted header.
        /// </summary>
        private static BriviroAnalytics NewAnalytics() => new BriviroAnalytics("app", "1.2.0", "key", false);

        /// <summary>
        /// Each TryTake waits up to 10 seconds. Items with another path are taken and thrown away,
        /// so a test cannot later get a post that was skipped here. If 10 seconds pass with nothing
        /// received, a TimeoutException is thrown.
        /// </summary>
        private Received Next(string path)
        {
            while (_server.Received.TryTake(out var item, 10000))
                if (item.Path == path) return item;
            throw new TimeoutException("nothing posted to " + path);
        }

        [Fact]
        public void EventsAreBatchedAndPosted()
        {
            var analytics = NewAnalytics();
            analytics.PostCountPerCycle = 3;
            analytics.PostEvent("open");
            analytics.PostEvent("pen", "red");
            // With three events per cycle, two events must not post. One second with nothing
            // received shows the events are held back.
            Assert.False(_server.Received.TryTake(out _, 1000));
            // The third event fills the batch, so one post carries all three events.
            analytics.PostEvent("save", new Dictionary<string, string> { ["pages"] = "2" });

            var post = Next("/api/v1/analyze");
            Assert.True(post.Accepted, post.Reply);
            var events = post.Json["body"]["event"];
            // The events keep the order in which they were given.
            Assert.Equal(new[] { "open", "pen", "save" }, events.Select(e => (string)e["event_id"]));
            Assert.Equal("red", (string)events[1]["event_value"]);
            // A dictionary value is posted as a JSON object keyed by its entries.
            Assert.Equal("2", (string)events[2]["event_value"]["pages"]);
            Assert.Equal("key", (string)post.Json["header"]["appkey"]);
        }

        [Fact]
        public void TimedEventIsPostedThroughTheService()
        {
            // The service is static and shared by the whole process. A buffer size of 1 makes each
            // event post as soon as it is given.
            BriviroService.Init("app", "1.2.0", "key", "", false);
            BriviroService.BufferSize = 1;
            BriviroService.StartRecordingTime("load");
            BriviroService.EndRecordingTime("load");

            var post = Next("/api/v1/analyze");
            Assert.True(post.Accepted, post.Reply);
            // The recording ends right after it starts, so the shortest duration label is
            // expected.
            Assert.Equal("0.1秒以内", (string)post.Json["body"]["event"].Single()["event_value"]);
        }

        [Fact]
        public void ErrorIsPosted()
        {
            // An error posts on its own, with no batch to fill, and the post has an empty event
            // list.
            NewAnalytics().PostErrorMessage("disk full");

            var post = Next("/api/v1/analyze");
            Assert.True(post.Accepted, post.Reply);
            Assert.Equal("disk full", (string)post.Json["body"]["error"].Single()["context"]);
            Assert.Empty(post.Json["body"]["event"]);
        }

        [Fact]
        public void FailedPostIsCachedAndThePostedCacheIsEmptied()
        {
            // Binding port 0 gets a free port. Closing it straight away leaves a port where every
            // connection fails, so the post fails and is cached.
            var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            var analytics = NewAnalytics();
            analytics.PostErrorMessage("offline");
            var folder = AppPath.UserAnalyzeFolder;
            // The cache file is written in the background. This polls up to 100 times, 100 ms
            // apart, which is about 10 seconds.
            for (var i = 0; i < 100 && Directory.GetFiles(folder, "*.myd").Length == 0; i++) Thread.Sleep(100);
            Assert.Single(Directory.GetFiles(folder, "*.myd"));
            const string broken = "{\"header\":{\"appkey\":\"key\"}}";
            // This file has a header but no body. The end of the test checks that it is never
            // posted.
            File.WriteAllText(Path.Combine(folder, "broken.myd"), broken);

            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
            // The proxy points at the live server again, so the cached post can now go out.
            analytics.PostCacheData();

            var post = Next("/api/v1/analyze");
            Assert.True(post.Accepted, post.Reply);
            Assert.Equal("offline", (string)post.Json["body"]["error"].Single()["context"]);
            // Every file in the folder is removed after posting, the broken file included.
            for (var i = 0; i < 100 && Directory.GetFiles(folder).Length > 0; i++) Thread.Sleep(100);
            Assert.Empty(Directory.GetFiles(folder));
            // The broken file is never posted; a late post of an earlier test's analytics may still come.
            while (_server.Received.TryTake(out var other, 500))
                Assert.NotEqual(broken, other.Body);
        }

        [Fact]
        public void TooManyCacheFilesAreDropped()
        {
            var analytics = NewAnalytics();
            // With a limit of one cache file, the two files written below go over the limit.
            analytics.MaxCacheCount = 1;
            analytics.PostEvent("a");
            analytics.PostEvent("b");
            // Each CacheDataToLocal writes what is pending to its own .myd file: first events a
            // and b, then error c.
            analytics.CacheDataToLocal();
            analytics.PostErrorMessage("c");
            analytics.CacheDataToLocal();
            Assert.True(Directory.GetFiles(AppPath.UserAnalyzeFolder, "*.myd").Length > 1);

            // Because the folder holds more files than MaxCacheCount allows, PostCacheData deletes
            // all of them, as the next assertion shows.
            analytics.PostCacheData();

            Assert.Empty(Directory.GetFiles(AppPath.UserAnalyzeFolder));
            // Dropped, not posted: the cached events never reach the server (the error may have gone when raised).
            while (_server.Received.TryTake(out var post, 1000))
                Assert.Empty(post.Json["body"]["event"]);
        }

        [Fact]
        public void ChannelStatsAreSignedAndPostedOnce()
        {
            var analytics = NewAnalytics();
            // The same Install is given twice. The second post taken from the channel path is the
            // Download, so the repeated Install was posted only once.
            analytics.PostChannel(ChannelActionType.Install, "store 1+1", true, "user");
            analytics.PostChannel(ChannelActionType.Install, "store 1+1", true, "user");
            analytics.PostChannel(ChannelActionType.Download, "site", false, null);

            var first = Next("/stat/api/v1/channels/stats");
            Assert.True(first.Accepted, first.Reply);
            Assert.Equal("store 1+1", first.Form["channelName"]);
            // The action type is posted as a number and is compared as it stands.
            Assert.Equal("1111005", first.Form["actionType"]);
            var next = Next("/stat/api/v1/channels/stats");
            Assert.True(next.Accepted, next.Reply);
            Assert.Equal("site", next.Form["channelName"]);
        }

        [Fact]
        public void MonitorTimingsArePostedInFives()
        {
            var analytics = NewAnalytics();
            // This first timing is given before MonitorAppKey is set. The post checked below holds
            // five timings and carries the monitor key.
            analytics.PostMonitor(new MonitorItem { Type = "http", Url = "u" });
            analytics.MonitorAppKey = "monitor";
            for (var i = 0; i < 5; i++) analytics.PostMonitor(new MonitorItem { Type = "http", Url = "u" + i, Cost = i });

            var post = Next("/api/v1/monitor");
            Assert.True(post.Accepted, post.Reply);
            Assert.Equal(5, post.Json["monitor_list"].Count());
            Assert.Equal("monitor", (string)post.Json["appkey"]);
        }
    }
}
