/*
 * Turns events, error messages, monitor items and channel records into TaskItem objects and puts
 * them on one blocking queue. A single background loop, started by the constructor, drains that
 * queue by calling Do on each task. Plain events are buffered and sent as a batch once
 * PostCountPerCycle is reached, and monitor items are buffered the same way against
 * PostMonitorPerCycle. Failed posts become .myd files, which PostCacheData queues again and
 * CacheDataToLocal writes out for work still pending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Briviro.Utils;

namespace Briviro
{
    /// <summary>
    /// 猛犸事件统计
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BriviroAnalytics
    {
        #region Member Variables

        private UdpClient _udpClient;
        private readonly Header _header;
        private readonly Launch _launch;
        private readonly string _appKey;
        private readonly string _appName;
        private readonly string _sessionId;
        private readonly string _appVersion;
        /// <summary>
        /// Buffered plain events awaiting a batch. They are copied with ToList before being handed
        /// to a task and then cleared, so the background consumer never sees later changes.
        /// </summary>
        private readonly IList<BodyEvent> _tempBodyEvents;
        private readonly IList<MonitorItem> _tempMonitorItems;

        private const int DefaultMaxCacheCount = 100;    // 缓存最大数目，默认100
        private const int DefaultPostCountPerCycle = 15; // 批量发送接口调用次数，默认15
        private const int DefaultPostMonitorPerCycle = 5;// 批量发送性能接口调用次数，默认5
        private const string CacheFileExtension = ".myd";

        /// <summary>
        /// Sits between the caller threads that add tasks and the QuietPost loop that consumes
        /// them. It is created without a bound, so TryAdd does not block.
        /// </summary>
        private readonly BlockingCollection<TaskItem> _taskCollection;

        #endregion

        #region Initialize

        /// <summary>
        /// 监控App Key
        /// </summary>
        public string MonitorAppKey { get; set; }

        /// <summary>
        /// 输出打点日志
        /// </summary>
        public bool IsEcho { get; set; }

        /// <summary>
        /// 启用、关闭上报统计
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 监控：累积X个事件批量发送
        /// </summary>
        public int PostMonitorPerCycle { get; set;}

        /// <summary>
        /// 累积X个事件批量发送
        /// </summary>
        public int PostCountPerCycle { get; set; }

        /// <summary>
        /// 缓存最大数目，默认100，即最大缓存批量发送3.3小时数据
        /// </summary>
        public int MaxCacheCount { get; set; }

        /// <summary>
        /// 猛犸事件统计
        /// </summary>
        public BriviroAnalytics(string appname, string appVersion, string appKey, bool isNeedCrashSdk = true)
        {
            _appKey = appKey;
            _appName = appname;
            _appVersion = appVersion;
            _sessionId = Info.SessionId;

            // 初始化属性值
            IsEcho = false;
            IsEnabled = true;
            PostCountPerCycle = DefaultPostCountPerCycle;
            PostMonitorPerCycle = DefaultPostMonitorPerCycle;
            MaxCacheCount = DefaultMaxCacheCount;

            // Header and launch are built once and shared by every analytics task created here, so
            // each payload carries the same session and app identity.
            _header = new Header(_appName, appVersion, appKey, isNeedCrashSdk);
            _launch = new Launch(_sessionId);

            _tempBodyEvents = new List<BodyEvent>();
            _tempMonitorItems = new List<MonitorItem>();

            _taskCollection = new BlockingCollection<TaskItem>();
            // The consumer starts last, after the queue exists. It runs for the life of the
            // process because nothing here completes the queue.
            Task.Factory.StartNew(QuietPost);
        }

        #endregion

        #region Save Cache Data & Post Cache Data & Quiet Post

        /// <summary>
        /// 每次应用启动分析是否有缓存数据，存在缓存时做补报处理
        /// </summary>
        public void PostCacheData()
        {
            if (!IsEnabled)
            {
                return;
            }

            var di = new DirectoryInfo(AppPath.UserAnalyzeFolder);
            // This quick exit looks at files of any extension, while the count check below counts
            // only .myd files.
            if (!di.GetFiles().Any()) return;

            var files = di.GetFiles("*" + CacheFileExtension);
            // When the backlog exceeds the limit, the whole folder is dropped and nothing is
            // queued. With the default of 100, 101 cache files are all deleted, while 100 would
            // all be queued.
            if (files.Count() > MaxCacheCount)
            {
                try
                {
                    // The folder is recreated on the next read of UserAnalyzeFolder. Only
                    // IOException is swallowed.
                    Directory.Delete(di.FullName, true);
                }
                catch (IOException)
                {
                    // Ignore.
                }
                return;
            }

            foreach (var fi in files)
            {
                var localCacheFile = fi.FullName;
                if (!File.Exists(localCacheFile))
                    continue;

                // Each file gets its own task, which posts the stored bytes and deletes the file
                // once the server accepts them.
                _taskCollection.TryAdd(new CacheDataTaskItem(localCacheFile));
            }
        }

        /// <summary>
        /// 缓存上报数据到本地
        /// CacheFileExtension == ".myd" // 缓存日志数据
        /// </summary>
        public void CacheDataToLocal()
        {
            if (!IsEnabled || !CheckPostInfoIntegrity())
                return;

            // Still-buffered events are written as one batch file with the same payload a posted
            // batch would send.
            if (_tempBodyEvents.Any())
            {
                new BatchEventTaskItem(_tempBodyEvents.ToList())
                {
                    Header = _header,
                    Launch = _launch,
                    CacheFolder = AppPath.UserAnalyzeFolder
                }.Cache();
            }

            // 缓存队列中未处理的上报任务
            foreach (var task in _taskCollection)
            {
                // Enumerating the blocking collection takes a snapshot without removing items, so
                // pending tasks are written to disk but stay queued. Cache-file tasks do nothing
                // here because their data already lives on disk.
                task.Cache();
            }
        }

        /// <summary>
        /// 上报打点日志
        /// </summary>
        public void PostErrorMessage(string errorMessage)
        {
            if (!IsEnabled || !CheckPostInfoIntegrity())
            {
                return;
            }
            _taskCollection.TryAdd(new ErrorTaskItem(errorMessage)
            {
                Header = _header,
                Launch = _launch,
                CacheFolder = AppPath.UserAnalyzeFolder
            });
        }

        /// <summary>
        /// 上报事件
        /// </summary>
        public void PostMonitor(MonitorItem item)
        {
            // Monitoring is skipped entirely until MonitorAppKey is non-empty.
            if (!IsEnabled || string.IsNullOrEmpty(MonitorAppKey))
            {
                return;
            }

            _tempMonitorItems.Add(item);
            // With the default of 5, the fifth item triggers a task carrying all five, and the
            // buffer is emptied.
            if (_tempMonitorItems.Count < PostMonitorPerCycle)
            {
                return;
            }

            // ToList gives the task its own copy, since the buffer is cleared right after while
            // the task may still wait in the queue.
            var task = new MonitorTaskItem(MonitorAppKey, "pc", _tempMonitorItems.ToList());
            _taskCollection.TryAdd(task);
            _tempMonitorItems.Clear();
        }

        /// <summary>
        /// PostNow
        /// </summary>
        public void PostNow()
        {
            // Does nothing when the buffer is empty or when the app name, version or key is
            // missing.
            if (_tempBodyEvents.Count == 0 || !CheckPostInfoIntegrity())
            {
                return;
            }

            var batchEventTaskItem = new BatchEventTaskItem(_tempBodyEvents.ToList())
            {
                Header = _header,
                Launch = _launch,
                CacheFolder = AppPath.UserAnalyzeFolder
            };
            // 在这一批数据上报成功后再读取并尝试上报一次缓存数据
            batchEventTaskItem.Successed += (s, e) => PostCacheData();
            _taskCollection.TryAdd(batchEventTaskItem);
            _tempBodyEvents.Clear();
        }

        /// <summary>
        /// 渠道统计
        /// </summary>
        public void PostChannel(ChannelActionType channelActionType, string channelName, bool isPostOnlyOnce, string userId)
        {
            if (!IsEnabled)
            {
                return;
            }

            var channelTaskItem = new ChannelTaskItem(_appName, _appVersion, (int) channelActionType, channelName,
                HardwareInfo.DeviceidMd5, userId)
            {
                IsPostOnlyOnce = isPostOnlyOnce
            };
            _taskCollection.TryAdd(channelTaskItem);
        }

        /// <summary>
        /// 硬件信息
        /// </summary>
        public HardwareInfo HardwareInfo
        {
            get
            {
                // A fresh object is built on every read, copied from the shared header plus the
                // session id.
                return new HardwareInfo
                {
                    DeviceidMd5 = _header.DeviceidMd5,
                    SessionId = _sessionId,
                    Appkey = _header.Appkey,
                    AppVersion = _header.AppVersion,
                    Res = _header.Res,
                    Os = _header.Os,
                    Osbit = _header.Osbit,
                    OsVersion = _header.OsVersion,
                    Cpu = _header.CPU,
                    RamSiz = _header.RAMSiz,
                    Language = _header.Language,
                    Timezone = _header.Timezone,
                    Graphics = _header.Graphics
                };
            }
        }

        #endregion

        #region PostEvent

        /// <summary>
        /// 打点日志
        /// </summary>
        public void PostEvent(string eventId)
        {
            PostEvent(new BodyEvent(eventId));
            // The echo is sent whether or not the event was accepted, since ShowInfo checks only
            // IsEcho.
            ShowInfo($"【EventID】：{eventId}");
        }

        /// <summary>
        /// 携带值的打点日志
        /// </summary>
        public void PostEvent(string eventId, string eventValue)
        {
            PostEvent(new BodyEventWithValue(eventId, eventValue));
            ShowInfo($"【EventID】：{eventId}    【Value】：{eventValue}");
        }

        /// <summary>
        /// 携带值的打点日志
        /// </summary>
        public void PostEvent(string eventId, IDictionary<string, string> eventParams)
        {
            PostEvent(new BodyEventWithParams(eventId, eventParams));
            // This is echo text only. For parameters a=1 and b=2 it yields [{"a":"1"},{"b":"2"}],
            // and a null dictionary shows as null.
            string value = "null";
            if (eventParams != null)
            {
                var pairs = eventParams.Select(pair => $"{{\"{pair.Key}\":\"{pair.Value}\"}}").ToArray();
                value = $"[{string.Join(",", pairs)}]";
            }
            ShowInfo($"【EventID】：{eventId}    【Value】：{value}");
        }

        private void PostEvent<T>(T bodyEvent) where T : BodyEvent
        {
            if (!IsEnabled || !CheckPostInfoIntegrity())
            {
                return;
            }

            // Every event is stamped with this instance's session id before it is queued or
            // buffered.
            bodyEvent.SessionId = _sessionId;
            if (PostCountPerCycle == 1)
            {
                _taskCollection.TryAdd(new EventTaskItem<T>(bodyEvent)
                {
                    Header = _header,
                    Launch = _launch,
                    CacheFolder = AppPath.UserAnalyzeFolder
                });
                return;
            }

            _tempBodyEvents.Add(bodyEvent);
            // Once the buffer reaches the cycle size, it is flushed through PostNow; with the
            // default 15, the fifteenth event sends all fifteen. A cycle of 0 or less never passes
            // this check, so every event is flushed at once as a batch of one.
            if (_tempBodyEvents.Count < PostCountPerCycle)
            {
                return;
            }

            PostNow();
        }

        // Fire and forgot.
        private void QuietPost()
        {
            // GetConsumingEnumerable blocks while the queue is empty and removes each task as it
            // is taken, so tasks run one at a time in queue order.
            foreach (var task in _taskCollection.GetConsumingEnumerable())
            {
                try
                {
                    // Exceptions are swallowed so that one failing task cannot end the loop and
                    // stop all later reporting.
                    task.Do();
                }
                catch (Exception)
                {
                    // Ignore.
                }
            }
        }

        /// <summary>
        /// When IsEcho is on, sends echo text as UTF-8 datagrams to a fixed local port. Any socket
        /// error is ignored.
        /// </summary>
        private void ShowInfo(string str)
        {
            if (!IsEcho)
            {
                return;
            }

            try
            {
                if (_udpClient == null)
                {
                    _udpClient = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 0));
                }
                var endpoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 50317);
                var sendbufint = Encoding.UTF8.GetBytes(str);
                _udpClient.Send(sendbufint, sendbufint.Length, endpoint);
            }
            catch (Exception)
            {
                // No handle.
            }
        }

        #endregion

        /// <summary>
        /// 添加可选字段的检查
        /// </summary>
        /// <returns></returns>
        private bool CheckPostInfoIntegrity()
        {
            // True only when app name, version and key are all non-empty. The event, error and
            // batch paths check it; the channel and monitor paths do not.
            return !string.IsNullOrEmpty(_appName) && !string.IsNullOrEmpty(_appVersion) && !string.IsNullOrEmpty(_appKey);
        }
    }
}
