/*
 * Resolves the library's folders under the roaming application data directory, creating each one
 * on demand every time its property is read.
 */
#region

using System;
using System.IO;

#endregion

namespace Briviro.Utils
{
    public class AppPath
    {
        public static string CrashInfoFolder
        {
            get
            {
                // Reading this property has a side effect: if the folder already exists, every
                // .dmp file in it is deleted before the path is returned.
                string appDataBriviroFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briviro", "Dumps");
                if (!Directory.Exists(appDataBriviroFolder))
                {
                    Directory.CreateDirectory(appDataBriviroFolder);
                }
                else
                {
                    var di = new DirectoryInfo(appDataBriviroFolder);
                    foreach (var fi in di.GetFiles("*" + ".dmp"))
                    {
                        // A file that cannot be deleted is skipped, so the rest are still tried.
                        try
                        {
                            var localCacheFile = fi.FullName;
                            if (File.Exists(localCacheFile))
                            {
                                File.Delete(localCacheFile);
                            }
                        }
                        catch (Exception)
                        {
                            // No handle
                        }
                    }
                }
                return appDataBriviroFolder;
            }
        }

        /// <summary>
        ///     用户行为分析所存缓存目录： C:\Users\[用户名]\AppData\Roaming\Briviro\UserBehaviorAnalysis
        /// </summary>
        public static string UserAnalyzeFolder
        {
            get
            {
                // Failed posts are cached here as .myd files and later rescanned.
                string appDataBriviroFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briviro", "UserBehaviorAnalysis");
                // Rechecked on each read, so a folder deleted by PostCacheData is recreated at the
                // next use.
                if (!Directory.Exists(appDataBriviroFolder))
                {
                    Directory.CreateDirectory(appDataBriviroFolder);
                }
                return appDataBriviroFolder;
            }
        }

        public static string ChannelFolder
        {
            get
            {
                // Follows the same create-on-read rule as the other folders.
                string channeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briviro",
                    "Channel");
                if (!Directory.Exists(channeFolder))
                {
                    Directory.CreateDirectory(channeFolder);
                }
                return channeFolder;
            }
        }
    }
}
