/*
 * Re-sends one cache file written by an earlier failed post. The stored bytes are checked for a
 * complete header and posted to the analytics endpoint. The file is deleted once the server
 * accepts it, or when it is unusable.
 */
#region

using System;
using System.IO;
using System.Text;
using Briviro.Utils;

#endregion

namespace Briviro
{
    public class CacheDataTaskItem : TaskItem
    {
        #region Member Variables And Constructor

        private readonly string _filePath;

        public CacheDataTaskItem(string filePath)
        {
            _filePath = filePath;
        }

        #endregion

        public override void Do()
        {
            if (!File.Exists(_filePath))
            {
                return;
            }
            var postData = File.ReadAllBytes(_filePath);
            
            if (!CheckCacheFile(postData))
            {
                File.Delete(_filePath);
                return;
            }


            // On failure the file simply stays for a later PostCacheData; unlike the base Do,
            // nothing is cached again.
            if (PostEventData(postData))
            {
                File.Delete(_filePath);
            }
        }

        /// <summary>
        /// A no-op because the data already lives in its file.
        /// </summary>
        public override void Cache()
        {
            // ignore.
        }

        protected override byte[] GetData()
        {
            return null;
        }

        private bool CheckCacheFile(byte[] postData)
        {
            // This value only fixes the type for ToObject. Any parse failure, or a missing app
            // version, app key or device id, makes the file invalid.
            var cacheHeader = new HeaderData<Header>(new Header("", "", "", false));
            try
            {
                cacheHeader = JsonUtil.ToObject(Encoding.UTF8.GetString(postData), cacheHeader);
                var header = cacheHeader.Header;
                if (string.IsNullOrEmpty(header.AppVersion)) return false;
                if (string.IsNullOrEmpty(header.Appkey)) return false;
                if (string.IsNullOrEmpty(header.DeviceidMd5)) return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

    }
}
