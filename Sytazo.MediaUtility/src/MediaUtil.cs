/*
 * Gets media information in one of two ways: by running the helper executable and parsing a text
 * line from its output, or directly from Windows shell properties. The public process methods only
 * build a quoted argument string. GetMediaInfoByProcess starts the helper, treats any
 * standard-error text as failure, and passes standard output to ExtractMediaInfo, which reads the
 * line that MediaInfo.ToString produced in the helper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using dotnetCampus.WindowsAPICodePack.Shell;
using dotnetCampus.WindowsAPICodePack.Shell.PropertySystem;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 媒体操作辅助类
    /// </summary>
    public static class MediaUtil
    {
        /// <summary>
        /// 通过外部进程获取视频信息
        /// </summary>
        public static MediaInfo GetVideoInfoByProcess(string mediaPath,out OpenState openState, double timestampt = 0, string thumbnailPath = "",
            bool useWmp = false)
        {
            // Arguments follow the helper's Main order: media type 1, useWmp as True or False,
            // media path, thumbnail path and capture second. With the default empty thumbnailPath,
            // the helper reports information and writes no image.
            return GetMediaInfoByProcess($"\"1\" \"{useWmp}\" \"{mediaPath}\" \"{thumbnailPath}\" \"{timestampt}\"",out openState);
        }

        /// <summary>
        /// 通过外部进程获取媒体信息
        /// </summary>
        private static MediaInfo GetMediaInfoByProcess(string cmdParams,out OpenState openState)
        {
            var mediaUtilityExeFilePath = MediaUtilityInitializer.MediaUtilityExeFilePath;
            // A missing helper gives Unknown and null without starting a process.
            if (!File.Exists(mediaUtilityExeFilePath))
            {
                openState = OpenState.Unknown;
                return null;
            }

            using (Process process = new Process
            {
                StartInfo =
                {
                    FileName = mediaUtilityExeFilePath,
                    Arguments = cmdParams,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                },
                EnableRaisingEvents = true
            })
            {
                process.Start();
                // The wait is capped at ten seconds, the same span as the helper's own timer.
                process.WaitForExit(10000);
                var err = process.StandardError.ReadToEnd();
                // Succeed only means that nothing reached standard error, which is where the
                // helper writes its failure and timeout text. The result can still be null when
                // the output holds no mediaInfo line.
                if (string.IsNullOrEmpty(err))
                {
                    openState = OpenState.Succeed;
                }
                else
                {
                    openState = OpenState.Failed;
                    return null;
                }
                var outputs = process.StandardOutput.ReadToEnd();
                return ExtractMediaInfo(outputs);
            }
        }

        /// <summary>
        /// 通过外部进程获取音频信息
        /// </summary>
        public static MediaInfo GetAudioInfoByProcess(string audioPath,out OpenState openState, bool useWmp = false)
        {
            // Media type 0 makes the helper run an audio capturer, so no thumbnail or timestamp is
            // passed.
            return GetMediaInfoByProcess($"\"0\" \"{useWmp}\" \"{audioPath}\"",out openState);
        }

        private static MediaInfo ExtractMediaInfo(string outputs)
        {
            const string pattern = "mediaInfo:";
            var expr = pattern + @".*";
            Regex r = new Regex(expr);
            // The match runs from the first "mediaInfo:" to the end of that line. Without a match,
            // Value is empty, StartsWith fails and null is returned.
            var mediaInfo = r.Match(outputs).Groups[0].Value;
            if (!mediaInfo.StartsWith(pattern))
            {
                return null;
            }

            // Example: "mediaInfo:00:01:30*1920*1080" gives Duration 90 s, width 1920 and height
            // 1080. A bare "mediaInfo:" splits into one empty part and returns null. A part that
            // fails to parse leaves its property at the default.
            var values = mediaInfo.Remove(0, pattern.Length).Split('*');
            if (values.Length < 3)
            {
                return null;
            }

            MediaInfo result = new MediaInfo();
            TimeSpan timeSpan;
            if (TimeSpan.TryParse(values[0], out timeSpan))
            {
                result.Duration = timeSpan;
            }
            int natureVideoWidth;
            if (int.TryParse(values[1], out natureVideoWidth))
            {
                result.NaturalVideoWidth = natureVideoWidth;
            }
            int natureVideoHeight;
            if (int.TryParse(values[2], out natureVideoHeight))
            {
                result.NaturalVideoHeight = natureVideoHeight;
            }
            return result;
        }

        /// <summary>
        /// 获取媒体信息
        /// </summary>
        /// <param name="filePath"></param>
        public static MediaInfo GetMediaInfo(string filePath)
        {
            if (!ShellObject.IsPlatformSupported)
            {
                return null;
            }

            try
            {
                MediaInfo mediaInfo = new MediaInfo();
                using (ShellFile shellFile = ShellFile.FromFilePath(filePath))
                {
                    ShellProperties.PropertySystem property = shellFile.Properties.System;
                    // The shell stores duration in 100-nanosecond units, and multiplying by 0.0001
                    // gives milliseconds: 50,000,000 becomes 5,000 ms, which is 5 s.
                    mediaInfo.Duration = property.Media.Duration.Value.HasValue
                        ? TimeSpan.FromMilliseconds(property.Media.Duration.Value.Value * 0.0001)
                        : TimeSpan.Zero;
                    mediaInfo.NaturalVideoHeight = property.Video.FrameHeight.Value.HasValue
                        ? (int)property.Video.FrameHeight.Value.Value
                        : 0;
                    mediaInfo.NaturalVideoWidth = property.Video.FrameWidth.Value.HasValue
                        ? (int)property.Video.FrameWidth.Value.Value
                        : 0;
                }

                return mediaInfo;
            }
            catch (Exception)
            {
            }

            // Reached when opening or reading the shell file throws. The exception is swallowed
            // and null is returned.
            return null;
        }
    }
}
