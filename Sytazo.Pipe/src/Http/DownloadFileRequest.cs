/*
 * Describes a download whose settings are sent as a JSON body, with SavePath naming the local
 * file, and turns reported progress into download handler calls. HttpPipe.DownloadFile passes
 * UpdateProgress to HttpUtility.DownloadFile as the progress callback.
 */
using System;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Http
{
    [DataContract]
    public class DownloadFileRequest : JsonRequest
    {
        public EventHandler<UploadProgressChangedEventArgs> DownloadProgressChanged;

        public EventHandler<UploadComplatedEventArgs> DownloadComplated;
        public string SavePath { get; set; }

        public void UpdateProgress(long current, long total)
        {
            // When current equals total only the completion handler runs, so the last step never
            // reaches the progress handler; a report of 0 of 0 counts as complete at once.
            if (current == total)
            {
                if (DownloadComplated != null)
                {
                    DownloadComplated(this, new UploadComplatedEventArgs());
                }
            }
            else
            {
                if (DownloadProgressChanged != null)
                {
                    DownloadProgressChanged(this, new UploadProgressChangedEventArgs
                    {
                        CurrentProgress = current,
                        TotalProgress = total,
                    });
                }
            }
        }
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long CurrentProgress { get; set; }

        public long TotalProgress { get; set; }
    }

    public class DownloadComplatedEventArgs : EventArgs
    {
    }
}
