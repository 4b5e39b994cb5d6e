/*
 * Plays a local audio file through NAudio behind IAudioMediaAdapter. Setting Source closes the
 * current reader and output device, then opens a new file reader and a WaveOutEvent, trying device
 * -1 first and device 0 as a fallback, and records the outcome in status. Play reopens when status
 * is NotOpen, then either starts the player or raises Failed according to status. Stop and the
 * PlaybackStopped handler share stopFlag, so a stop the caller asked for does not raise Ended.
 * Close disposes the player and then the reader, and the adapter's own log messages and the
 * reader's are forwarded through NAudioLog.
 */
using NAudio;
using NAudio.Wave;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace Sytazo.Paint.Media
{

    public class NAudioMediaAdapter : IAudioMediaAdapter
    {
        private WaveOutEvent player;
        private CustomAudioFileReader audioFile;
        private Uri uri;
        /// <summary>
        /// Static, so all adapters share it: player disposal in Close is serialized across every
        /// instance, with each wait capped at 500 ms.
        /// </summary>
        private static Semaphore m_semaphore = new Semaphore(1, 1);
        /// <summary>
        /// Play chooses its branch from this value; Open sets Opened or one of the two failure
        /// states, and Close sets NotOpen.
        /// </summary>
        private NAudioMediaAdapterStatus status;
        private EventHandler opened;
        private EventHandler ended;
        private EventHandler<MediaFailedEventArgs> failed;
        private EventHandler<NAudioLogEventArgs> naudioLog;
        private bool isLoop = false;
        /// <summary>
        /// A value of 1 means Stop has stopped the player, so the next stopped notification is
        /// expected rather than a natural end; Play and the handler reset it to 0.
        /// </summary>
        private int stopFlag;

        public event EventHandler Opened
        {
            add
            {
                var initial = this.opened;
                EventHandler current;
                do
                {
                    current = initial;
                    var desired = (EventHandler)Delegate.Combine(current, value);
                    // CompareExchange installs the new delegate only if the field still holds the
                    // one that was read; otherwise it returns the newer value and the loop
                    // retries, so concurrent subscriptions are not lost.
                    initial = Interlocked.CompareExchange(ref this.opened, desired, current);

                } while (initial != current);
            }
            remove
            {
                var initial = this.opened;
                EventHandler current;
                do
                {
                    current = initial;
                    var desired = (EventHandler)Delegate.Remove(current, value);
                    initial = Interlocked.CompareExchange(ref this.opened, desired, current);

                } while (initial != current);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription loop as Opened, applied to the ended field.
        /// </summary>
        public event EventHandler Ended
        {
            add
            {
                var initial = this.ended;
                EventHandler current;
                do
                {
                    current = initial;
                    var desired = (EventHandler)Delegate.Combine(current, value);
                    initial = Interlocked.CompareExchange(ref this.ended, desired, current);

                } while (initial != current);
            }
            remove
            {
                var initial = this.ended;
                EventHandler current;
                do
                {
                    current = initial;
                    var desired = (EventHandler)Delegate.Remove(current, value);
                    initial = Interlocked.CompareExchange(ref this.ended, desired, current);

                } while (initial != current);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription loop, applied to the failed field.
        /// </summary>
        public event EventHandler<MediaFailedEventArgs> Failed
        {
            add
            {
                var initial = this.failed;
                EventHandler<MediaFailedEventArgs> current;
                do
                {
                    current = initial;
                    var desired = (EventHandler<MediaFailedEventArgs>)Delegate.Combine(current, value);
                    initial = Interlocked.CompareExchange(ref this.failed, desired, current);

                } while (initial != current);
            }
            remove
            {
                var initial = this.failed;
                EventHandler<MediaFailedEventArgs> current;
                do
                {
                    current = initial;
                    var desired = (EventHandler<MediaFailedEventArgs>)Delegate.Remove(current, value);
                    initial = Interlocked.CompareExchange(ref this.failed, desired, current);

                } while (initial != current);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription loop, applied to the naudioLog field.
        /// </summary>
        public event EventHandler<NAudioLogEventArgs> NAudioLog
        {
            add
            {
                var initial = this.naudioLog;
                EventHandler<NAudioLogEventArgs> current;
                do
                {
                    current = initial;
                    var desired = (EventHandler<NAudioLogEventArgs>)Delegate.Combine(current, value);
                    initial = Interlocked.CompareExchange(ref this.naudioLog, desired, current);

                } while (initial != current);
            }
            remove
            {
                var initial = this.naudioLog;
                EventHandler<NAudioLogEventArgs> current;
                do
                {
                    current = initial;
                    var desired = (EventHandler<NAudioLogEventArgs>)Delegate.Remove(current, value);
                    initial = Interlocked.CompareExchange(ref this.naudioLog, desired, current);

                } while (initial != current);
            }
        }

        /// <summary>
        /// Only Open reads this, so a change takes effect the next time the file is opened.
        /// </summary>
        public bool IsLoop { get => isLoop; set => isLoop = value; }

        public Uri Source
        {
            get => uri;
            set
            {
                // Assigning the same Uri instance while opened does nothing; an equal but
                // different instance, or the same one after a failed open, closes and reopens.
                if (ReferenceEquals(value, uri) && status == NAudioMediaAdapterStatus.Opened)
                    return;
                // Close runs before validation, so the previous file is released even when the new
                // value is null or is rejected below.
                Close();
                if (value != null)
                {
                    // Only file URIs pass, because Open hands uri.LocalPath to the reader.
                    if (false == value.IsFile)
                        throw new NotSupportedException("The uri is not supported.");
                    uri = value;
                    Open();
                }
            }
        }

        public TimeSpan Duration => audioFile?.TotalTime ?? TimeSpan.Zero;

        public double Volume
        {
            get => audioFile?.Volume ?? 0;
            set
            {
                if (null != audioFile)
                {
                    // The value is narrowed to float; a set made while no file is open is ignored.
                    audioFile.Volume = (float)value;
                }
            }
        }

        public TimeSpan Position
        {
            get => audioFile?.CurrentTime ?? TimeSpan.Zero;
            set
            {
                if (audioFile != null)
                {
                    // Clamps past-the-end values, e.g. TotalTime 3:00 and value 5:00 gives 3:00.
                    if (value > audioFile.TotalTime)
                    {
                        value = audioFile.TotalTime;
                    }
                    audioFile.CurrentTime = value;
                }
            }
        }

        /// <summary>
        /// Opens the reader first; if that fails, status becomes OpenMediaFailed and no output
        /// device is created.
        /// </summary>
        private void Open()
        {

            try
            {
                audioFile = new CustomAudioFileReader(uri.LocalPath, OnNAudioLog);
            }
            catch (Exception ex)
            {
                status = NAudioMediaAdapterStatus.OpenMediaFailed;
                OnNAudioLog(Sytazo.IO.LogLevel.Error, "CustomAudioFileReader Init Failed", ex);
                return;
            }

            try
            {
                player = new WaveOutEvent()
                {
                    // 这里将-1作为第一个参数，调用的是Microsoft Sound Manager，而不是Wavemapper
                    // 使用 0 调用的才是Wavemapper，是windows自带的混音器
                    DeviceNumber = -1
                };
                player.PlaybackStopped += new EventHandler<StoppedEventArgs>(WaveOutEvent_PlaybackStopped);

                // Looping lives in the wrapped stream, not in the player.
                if (IsLoop)
                {
                    player.Init(new LoopStream(audioFile));
                }
                else
                {
                    player.Init(audioFile);
                }
            }
            catch (Exception ex)
            {
                OnNAudioLog(Sytazo.IO.LogLevel.Warning, "WaveOutEvent Init with Microsoft Sound Mapper Failed", ex);
                // The partly initialised player is detached, disposed and cleared so the device 0
                // fallback below runs.
                if (player != null)
                {
                    player.PlaybackStopped -= new EventHandler<StoppedEventArgs>(WaveOutEvent_PlaybackStopped);
                    player.Dispose();
                    player = null;
                }
            }

            // Non-null here only if the device -1 attempt succeeded.
            if (player == null)
            {
                try
                {
                    player = new WaveOutEvent()
                    {
                        // 这里将-1作为第一个参数，调用的是Microsoft Sound Manager，而不是Wavemapper
                        // 使用 0 调用的才是Wavemapper，是windows自带的混音器
                        DeviceNumber = 0
                    };
                    player.PlaybackStopped += new EventHandler<StoppedEventArgs>(WaveOutEvent_PlaybackStopped);

                    if (IsLoop)
                    {
                        player.Init(new LoopStream(audioFile));
                    }
                    else
                    {
                        player.Init(audioFile);
                    }
                }
                catch (Exception ex)
                {
                    // Opened is not raised on this path; Play will report OpenOutDeviceFailed.
                    status = NAudioMediaAdapterStatus.OpenOutDeviceFailed;
                    OnNAudioLog(Sytazo.IO.LogLevel.Error, "WaveOutEvent Init with default device Failed", ex);
                    return;
                }
            }

            // Opened is raised synchronously on the calling thread, and only when both the reader
            // and a device succeeded.
            status = NAudioMediaAdapterStatus.Opened;
            this.opened?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            try
            {
                if (player != null)
                {
                    // Detached before Dispose so the stopped notification raised while disposing
                    // does not reach the handler.
                    player.PlaybackStopped -= new EventHandler<StoppedEventArgs>(WaveOutEvent_PlaybackStopped);

                    bool acquired = false;
                    try
                    {
                        // After 500 ms the Dispose runs anyway, but Release is called only when
                        // the wait succeeded.
                        acquired = m_semaphore.WaitOne(500);
                        player.Dispose();
                    }
                    finally
                    {
                        if (acquired)
                            m_semaphore.Release();
                    }
                    player = null;
                }
            }
            catch (Exception ex)
            {
                OnNAudioLog(Sytazo.IO.LogLevel.Error, "Close WaveOutEvent error", ex);
            }

            try
            {
                if (audioFile != null)
                {
                    // The reader is disposed after the player, so both are released even when one
                    // of them throws; each failure is only logged.
                    audioFile.Dispose();
                    audioFile = null;
                }
            }
            catch (Exception ex)
            {
                OnNAudioLog(Sytazo.IO.LogLevel.Error, "Close AudioFileReader error", ex);
            }
            // Reset even if either disposal threw, since those failures are only logged.
            status = NAudioMediaAdapterStatus.NotOpen;
        }

        public void Pause()
        {
            player?.Pause();
        }

        public void Play()
        {
            // With no uri, Play does nothing and raises nothing.
            if (uri != null)
            {
                // Only NotOpen triggers a reopen; after a failed open the status stays failed, so
                // each Play raises Failed again until Source is reassigned.
                if (status == NAudioMediaAdapterStatus.NotOpen)
                {
                    Open();
                }

                switch (status)
                {
                    case NAudioMediaAdapterStatus.Opened:
                        //重置暂停信号
                        stopFlag = 0;
                        // Clearing the flag first means the stopped notification for this run
                        // counts as a natural end unless Stop is called.
                        player.Play();
                        break;

                    case NAudioMediaAdapterStatus.OpenMediaFailed:
                        // Failed carries no exception here, only the error code.
                        failed?.Invoke(this, new MediaFailedEventArgs(Windows.Media.MediaErrorCode.OpenMediaFailed, null));
                        break;

                    case NAudioMediaAdapterStatus.OpenOutDeviceFailed:
                        failed?.Invoke(this, new MediaFailedEventArgs(Windows.Media.MediaErrorCode.OpenOutDeviceFailed, null));
                        break;

                    default:
                        failed?.Invoke(this, new MediaFailedEventArgs(Windows.Media.MediaErrorCode.UnknownError, null));
                        break;
                }
            }
        }

        public void Stop()
        {
            if (null != player)
            {
                // 设置暂停信号，与播放结束中的暂停信号相同，只执行一次暂停操作
                if (0 == Interlocked.CompareExchange(ref stopFlag, 1, 0))
                {
                    try
                    {
                        // Only MmException is caught and logged; any other exception propagates
                        // and leaves stopFlag at 1.
                        player.Stop();
                    }
                    catch (MmException ex)
                    {
                        OnNAudioLog(Sytazo.IO.LogLevel.Warning, "WaveOutEvent Stop Failed", ex);
                    }
                    // Goes through the Position setter, so the reader rewinds to the start and the
                    // next Play begins from zero.
                    Position = TimeSpan.Zero;
                }
            }
        }

        /// <summary>
        /// Also passed to the reader as its log callback, so its messages reach the same event.
        /// </summary>
        private void OnNAudioLog(Sytazo.IO.LogLevel logLevel, string message, Exception exception = null)
        {
            this.naudioLog?.Invoke(this, new NAudioLogEventArgs(logLevel, message, exception));
        }

        /// <summary>
        /// Runs for a natural end, for Stop, and for a playback error; Close detaches it before
        /// disposing, so disposal does not reach it.
        /// </summary>
        private void WaveOutEvent_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (e.Exception != null)
            {
                // [HACK] 0xC00D36E5 是 NAudio 封装 WMF 失败的问题
                // 因为 WMF 播放文件已经结束，所以出现这种播放结束获取 position 失败。这种情况因该认为解码成功。
                // 目前发现 mp3 文件会出现这种情况，后续其他格式的文件也可能会遇到不同错误码。
                if (e.Exception is COMException comException && comException.HResult == unchecked((int)0xC00D36E5)
                    && audioFile != null && audioFile.Position >= audioFile.Length)
                {
                    this.ended?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    this.failed?.Invoke(this, new MediaFailedEventArgs(Windows.Media.MediaErrorCode.OpenOutDeviceFailed, e.Exception));
                }
            }
            else
            {
                // With no reader, the notification is dropped and neither event is raised.
                if (audioFile != null)
                {
                    // 如果多次设置暂停信号，不能执行多次暂停操作
                    if (0 != stopFlag)
                    {
                        // A stop the caller requested: the flag is cleared and Ended is not
                        // raised.
                        stopFlag = 0;
                    }
                    else
                    {
                        this.ended?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Immutable carrier for a log entry; Exception is null when OnNAudioLog is called without one.
    /// </summary>
    public class NAudioLogEventArgs : EventArgs
    {
        private readonly Sytazo.IO.LogLevel _logLevel;
        private readonly string _message;
        private readonly Exception _exception;
        public NAudioLogEventArgs(Sytazo.IO.LogLevel logLevel, string message, Exception exception)
        {
            this._logLevel = logLevel;
            this._message = message;
            this._exception = exception;
        }
        public Sytazo.IO.LogLevel LogLevel { get => _logLevel; }
        public string Message { get => _message; }
        public Exception Exception { get => _exception; }
    }
}
