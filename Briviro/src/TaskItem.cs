/*
 * Base for every queued reporting job. A subclass supplies its payload through GetData, and Do
 * posts it to the analytics endpoint. If the post fails, Do writes the bytes to a new .myd file in
 * CacheFolder; if it succeeds, Do raises Successed. Header and Launch are set by the creator and
 * read by subclasses when building payloads, and separate protected helpers post to the monitor
 * and channel endpoints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Briviro.Utils;

namespace Briviro
{
    public abstract class TaskItem
    {
        #region Const

        private const string UserAnalyzeApi = "http://analytics.example/api/v1/analyze";
        private const string MonitorApi = "http://analytics.example/api/v1/monitor";
        private const string ChannelApi = "http://statistics.example/stat/api/v1/channels/stats";
        /// <summary>
        ///     请求数据设置超时时间为15s
        /// </summary>
        private const int DefaultTimeOut = 15000;

        /// <summary>
        /// Must match the extension PostCacheData searches for, or cached files are never resent.
        /// </summary>
        private const string CacheFileExtension = ".myd";

        #endregion

        protected abstract byte[] GetData();

        public event EventHandler Successed;

        public virtual void Do()
        {
            // The payload is built once, so the bytes cached on failure are exactly the bytes that
            // were sent.
            byte[] postData = GetData();
            if (!PostEventData(postData))
            {
                // 不论什么原因导致数据上报失败都将数据缓存起来
                CacheData(postData);
                return;
            }
            var successed = Successed;
            // Handlers run on the background consumer thread. The local copy guards against an
            // unsubscribe between check and call.
            if (successed != null) successed(this, EventArgs.Empty);
        }

        public virtual void Cache()
        {
            // Writes the payload without trying to post it; this is used when pending work is
            // flushed to disk.
            CacheData(GetData());
        }

        public string CacheFolder { get; set; }

        public Header Header { protected get; set; }

        public Launch Launch { protected get; set; }

        #region HTTP Request

        protected bool PostEventData(byte[] dataToPost)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "X-MengYou-API", "windows"},
            };

            try
            {
                // Success needs a non-empty body that parses to a BasicResponse whose message is
                // success. Any exception, including a parse error, counts as failure.
                string result = HttpUtil.Post(UserAnalyzeApi, "POST", "application/json", headers, dataToPost,
                    DefaultTimeOut);
                return !string.IsNullOrEmpty(result) && JsonUtil.ToObject<BasicResponse>(result).Success;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception e)
            { 
                // Unexpected exceptions are written to the console, while timeouts and web errors,
                // including error HTTP statuses, stay silent.
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// 发送性能监控数据
        /// </summary>
        /// <param name="dataToPost"></param>
        /// <returns></returns>
        protected bool PostMonitorData(byte[] dataToPost)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            try
            {
                string result = HttpUtil.Post(MonitorApi, "POST", "application/json", headers, dataToPost,
                    DefaultTimeOut);
                return !string.IsNullOrEmpty(result) && JsonUtil.ToObject<BasicResponse>(result).Success;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// 发送渠道统计数据
        /// </summary>
        /// <param name="dataToPost"></param>
        /// <returns></returns>
        protected bool PostChannelData(byte[] dataToPost)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            try
            {
                // Channel data is sent form-encoded, and the reply is parsed as a ChannelResponse
                // rather than a BasicResponse.
                string result = HttpUtil.Post(ChannelApi, "POST", "application/x-www-form-urlencoded;charset=utf-8", headers, dataToPost,
                    DefaultTimeOut);

                if (string.IsNullOrEmpty(result))
                    return false;

                var response = JsonUtil.ToObject<ChannelResponse>(result);

                // A parsed failure reply is reported as an http monitor item with zero cost and
                // the local time. This goes through BriviroService, so before Init it throws and
                // lands in the general catch.
                if (response != null && !response.Success)
                {
                    BriviroService.PostMonitor(new MonitorItem
                    {
                        Cost = 0,
                        Type = "http",
                        Method = "POST",
                        Url = ChannelApi,
                        Code = response.StatusCode,
                        Message = response.Message,
                        Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    });
                }

                return response != null && response.Success;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        #endregion

        #region 缓存本地上报不成功数据

        protected void CacheData(byte[] dataToCache)
        {
            try
            {
                // A new GUID per file keeps concurrent failures from overwriting each other. Only
                // IOException is swallowed; other errors reach the caller, and QuietPost ignores
                // those raised inside Do.
                File.WriteAllBytes(Path.Combine(CacheFolder,Guid.NewGuid() + CacheFileExtension), dataToCache);
            }
            catch (IOException)
            {
                // Ignore.
            }
        }

        #endregion

    }
}
