/*
 * A static entry point that owns one BriviroAnalytics instance, created once by Init, and forwards
 * each call to it after checking that Init has run. It also times events by id with stopwatches,
 * posting the elapsed value as the event value. It raises Crashed through OnCrashed. The
 * Async-named methods only queue or buffer work; posting happens on the analytics instance's
 * background loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Briviro
{
    /// <summary>
    /// 猛犸事件统计
    /// </summary>
    public static class BriviroService
    {
        /// <summary>
        /// Null until Init; members that call CheckInitialization throw ArgumentNullException while
        /// it is null.
        /// </summary>
        private static BriviroAnalytics _briviroAnalytics;
        /// <summary>
        /// The timing dictionary is guarded by locking on itself, so calls from different threads
        /// do not race.
        /// </summary>
        private static readonly Dictionary<string, Stopwatch> Watch = new Dictionary<string, Stopwatch>();
        /// <summary>
        /// Used only by Init, so two concurrent first calls cannot both create an instance.
        /// </summary>
        private static readonly Object SingleInstanceLock = new Object();

        #region Public

        /// <summary>
        /// 初始化。因为参数必须不能为空，因此使用方法进行强制初始化。（Init 如果已经初始化将会引发异常）
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="appVersion">应用版本- 1.2.0 筛选字段</param>
        /// <param name="appKey">应用ID - 就是 App Key 提供给数据筛选用的唯一标识</param>
        /// <param name="monitorKey">监控APP Key 对应sdk或web配置的应用appId</param>
        /// <param name="isNeedCrashSdk">是否需要使用Myou包含的CrashSdk</param>
        /// <exception cref="InvalidOperationException">Can only be initialized once.</exception>
        public static void Init(string appName, string appVersion, string appKey, string monitorKey = "", bool isNeedCrashSdk = true)
        {
            // This is the fast path outside the lock. The check is repeated inside so that a
            // racing second caller also gets the exception instead of replacing the instance.
            if (_briviroAnalytics != null)
                throw new InvalidOperationException("Can only be initialized once.");

            lock (SingleInstanceLock)
            {
                if (_briviroAnalytics == null)
                {
                    // The monitor key is set here, and the empty default leaves PostMonitor a
                    // no-op.
                    var briviroAnalytics = new BriviroAnalytics(appName, appVersion, appKey, isNeedCrashSdk) { MonitorAppKey = monitorKey };
                    // Interlocked.Exchange publishes the finished object with a full fence, so
                    // other threads see it fully constructed.
                    Interlocked.Exchange(ref _briviroAnalytics, briviroAnalytics);
                }
                else
                {
                    throw new InvalidOperationException("Can only be initialized once.");
                }
            }
        }

        /// <summary>
        /// 输出打点日志
        /// </summary>
        public static bool IsEcho
        {
            get { return _briviroAnalytics.IsEcho; }
            set { _briviroAnalytics.IsEcho = value; }
        }

        /// <summary>
        /// 启用、关闭上报统计
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                CheckInitialization();
                return _briviroAnalytics.IsEnabled;
            }
            set
            {
                CheckInitialization();
                _briviroAnalytics.IsEnabled = value;
            }
        }

        /// <summary>
        /// 累积X个事件批量发送
        /// </summary>
        public static int BufferSize
        {
            get
            {
                CheckInitialization();
                return _briviroAnalytics.PostCountPerCycle;
            }
            set
            {
                CheckInitialization();
                // Setting 1 sends every event alone; BriviroAnalytics.PostEvent shows how larger
                // and smaller values batch.
                _briviroAnalytics.PostCountPerCycle = value;
            }
        }

        /// <summary>
        /// 缓存最大数目，默认100，即最大缓存批量发送3.3小时数据
        /// </summary>
        public static int MaximumCacheFileCounts
        {
            get
            {
                CheckInitialization();
                return _briviroAnalytics.MaxCacheCount;
            }
            set
            {
                CheckInitialization();
                // Read by PostCacheData: more .myd files than this deletes the whole cache folder.
                _briviroAnalytics.MaxCacheCount = value;
            }
        }

        /// <summary>
        /// Starts the recording time.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        public static void StartRecordingTime(string eventId)
        {
            // Reading IsEnabled also enforces initialization, so timing before Init throws.
            if (!BriviroService.IsEnabled)
            {
                return;
            }

            lock (Watch)
            {
                // There is one stopwatch per event id. Starting again before EndRecordingTime
                // keeps the existing one running, so the time counts from the first start.
                if (!Watch.ContainsKey(eventId)) {
                    Watch.Add(eventId, new Stopwatch());
                }

                Watch[eventId].Start();
            }
        }

        /// <summary>
        /// Ends the recording time.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        public static void EndRecordingTime(string eventId)
        {
            if (!BriviroService.IsEnabled)
            {
                return;
            }
            lock (Watch)
            {
                // Ending an id that was never started, or was already ended, does nothing.
                if (!Watch.ContainsKey(eventId))
                {
                    return;
                }

                Watch[eventId].Stop();

                // The elapsed milliseconds are converted by ConvertMilliseconds and posted as the
                // event value while the lock is still held.
                PostEventAsync(eventId, Watch[eventId].ElapsedMilliseconds.ConvertMilliseconds());

                // Removing the entry lets the next start of the same id begin from zero.
                Watch.Remove(eventId);
            }
        }

        /// <summary>
        /// 打点日志
        /// </summary>
        public static void PostEventAsync(string eventId)
        {
            CheckInitialization();
            _briviroAnalytics.PostEvent(eventId);
        }

        /// <summary>
        /// 打点日志
        /// </summary>
        public static void PostEventAsync(string eventId, string eventValue)
        {
            CheckInitialization();
            _briviroAnalytics.PostEvent(eventId, eventValue);
        }

        /// <summary>
        /// 打点日志
        /// </summary>
        public static void PostEventAsync(string eventId, IDictionary<string, string> eventParams)
        {
            CheckInitialization();
            _briviroAnalytics.PostEvent(eventId, eventParams);
        }

        /// <summary>
        /// 上报本地缓存数据
        /// </summary>
        public static void PostCacheDataAsync()
        {
            CheckInitialization();
            // Queues one task per cache file; listing the files runs on the calling thread.
            _briviroAnalytics.PostCacheData();
        }

        /// <summary>
        /// 将未上报的日志写入本地缓存
        /// </summary>
        public static void SaveBufferToCacheFile()
        {
            CheckInitialization();
            _briviroAnalytics.CacheDataToLocal();
        }
        public static void SaveBufferToCacheFile(string eventId)
        {
            CheckInitialization();
            // The event is recorded first, so the cache write that follows includes it, whether it
            // sits in the buffer or was already queued as a task.
            _briviroAnalytics.PostEvent(eventId);
            _briviroAnalytics.CacheDataToLocal();
        }

        /// <summary>
        /// 上报打点日志
        /// </summary>
        public static void PostErrorMessage(string errorMessage)
        {
            CheckInitialization();
            _briviroAnalytics.PostErrorMessage(errorMessage);
        }

        /// <summary>
        /// 记录事件
        /// </summary>
        public static void PostMonitor(MonitorItem monitor)
        {
            CheckInitialization();
            _briviroAnalytics.PostMonitor(monitor);
        }

        /// <summary>
        /// 强制上报： 不满足批上报数量时可调用该方法进行上报
        /// </summary>
        public static void PostNow()
        {
            CheckInitialization();
            // Flushes buffered events regardless of BufferSize; an empty buffer does nothing.
            _briviroAnalytics.PostNow();
        }

        /// <summary>
        /// 渠道统计
        /// </summary>
        /// <param name="channelActionType">安装类型 查看枚举</param>
        /// <param name="channelName">渠道号</param>
        /// <param name="isPostOnlyOnce">此次运转是否是首次安装</param>
        /// <param name="userId">用户ID</param>
        public static void PostChannelAsync(ChannelActionType channelActionType, string channelName,
            bool isPostOnlyOnce, string userId = null)
        {
            CheckInitialization();
            _briviroAnalytics.PostChannel(channelActionType, channelName, isPostOnlyOnce, userId);
        }

        /// <summary>
        /// CrashHandle事件
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public static event EventHandler<CrashEventArgs> Crashed;

        /// <summary>
        /// 硬件信息
        /// </summary>
        public static HardwareInfo HardwareInfo
        {
            get { return _briviroAnalytics.HardwareInfo; }
        }

        #endregion

        /// <summary>
        /// 添加明确的参数检查。
        /// </summary>
        /// <exception cref="ArgumentNullException">应用程序没有初始化，请首先调用 BriviroService.Init 进行初始化。</exception>
        [DebuggerStepThrough]
        private static void CheckInitialization()
        {
            if (_briviroAnalytics == null)
                throw new ArgumentNullException("Please call Init method to initialize Briviro component.");
        }

        internal static void OnCrashed(CrashEventArgs e)
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot cause a null invocation. The sender is null because the event is static.
            var handler = Crashed;
            if (handler != null) handler(null, e);
        }

    }
}
