/*
 * Tracks open progress: NotOpen is the default, with separate failure states for the output device
 * and the media.
 */
using NAudio.Wave;
using System.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 播放状态
    /// </summary>
    enum NAudioMediaAdapterStatus
    {
        NotOpen,
        OpenOutDeviceFailed,
        OpenMediaFailed,
        Opened
    }
}
