using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Sytazo.MediaUtility.Tests
{
    /// <summary>
    /// How the program reads the media helper process (MediaUtil, as Sytazo.Paint calls it). The helper itself is WPF and
    /// cannot run here, so a script in its place answers by its contract: for a file it prints the progress lines
    /// and "mediaInfo:duration*width*height" on standard output, for a file it cannot open "open failed" on
    /// standard error. MediaUtilityInitializer is set once a process, so these tests share one class.
    /// </summary>
    public class MediaUtilTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "Sytazo.MediaUtility.Tests");

        static MediaUtilTests()
        {
            Directory.CreateDirectory(Folder);
            var helper = Path.Combine(Folder, "media-helper.sh");
            File.WriteAllText(helper, "#!/bin/sh\n" +
                "case \"$3\" in *.broken) printf 'open failed' >&2 ;;\n" +
                "*) printf 'video thumbnail is generating...\\nspend times:00:00:00.2\\nmediaInfo:00:01:30.5000000*1920*1080' ;; esac\n");
            Process.Start("chmod", "+x " + helper).WaitForExit();
            MediaUtilityInitializer.Initialize(new MediaUtilityInitializeContext { MediaUtilityExeFile = new FileInfo(helper) });
        }

        [Fact]
        public void VideoInfoIsReadFromTheHelper()
        {
            var info = MediaUtil.GetVideoInfoByProcess(Path.Combine(Folder, "clip.mp4"), out var state, 2, Path.Combine(Folder, "clip.jpg"));

            Assert.Equal(OpenState.Succeed, state);
            Assert.Equal(TimeSpan.FromSeconds(90.5), info.Duration);
            Assert.Equal(1920, info.NaturalVideoWidth);
            Assert.Equal(1080, info.NaturalVideoHeight);
        }

        [Fact]
        public void HelperFailureGivesFailedAndNoInfo()
        {
            var info = MediaUtil.GetAudioInfoByProcess(Path.Combine(Folder, "sound.broken"), out var state);

            Assert.Equal(OpenState.Failed, state);
            Assert.Null(info);
        }
    }
}
