/*
 * Describes a file upload: FilePath names the file, DataMember properties become form fields
 * through GetParams, and UpdateProgress turns byte counts into handler calls. HttpPipe.UploadFile
 * passes both GetParams and UpdateProgress to HttpUtility.UploadFile. The request has no body of
 * its own, since GetRequestData returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Http
{
    public class UploadFileRequest : RequestBase
    {
        /// <summary>
        /// The handlers are public delegate fields, not events, so assigning with = replaces any
        /// handler already attached.
        /// </summary>
        public EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        public EventHandler<UploadComplatedEventArgs> UploadComplated;

        public string FilePath { get; set; }

        public override byte[] GetRequestData()
        {
            return null;
        }

        /// <summary>
        /// Each DataMember property becomes a form field named by the attribute's Name, or by the
        /// property name when the attribute sets none. On
        /// duplicate names the first property returned by reflection wins, and later ones are
        /// dropped.
        /// </summary>
        public IDictionary<string, string> GetParams()
        {
            // The default comparer is ordinal and case-sensitive, so names that differ only by
            // case are both kept.
            var result = new Dictionary<string, string>();

            var allProperties = GetType().GetProperties()
                .ToList()
                .Where(p => AttributeUtility<DataMemberAttribute>.IsDefined(p, false));

            foreach (var property in allProperties)
            {
                string key = AttributeUtility<DataMemberAttribute>.GetFirstCustomAttribute(property, false).Name ?? property.Name;
                if (!result.ContainsKey(key))
                {
                    // A null property value makes ToString throw; inside HttpPipe.UploadFile that
                    // ends as a response with ErrorCode.Unknow.
                    string value = property.GetValue(this, null).ToString();
                    result.Add(key, value);
                }
            }

            return result;
        }

        public void UpdateProgress(long current, long total)
        {
            // When current equals total only the completion handler runs, with no final progress
            // call.
            if (current == total)
            {
                if (UploadComplated != null)
                {
                    UploadComplated(this, new UploadComplatedEventArgs());
                }

            }
            else
            {
                if (UploadProgressChanged != null)
                {
                    UploadProgressChanged(this, new UploadProgressChangedEventArgs
                    {
                        CurrentProgress = current,
                        TotalProgress = total,
                    });
                }
            }
        }
    }

    public class UploadProgressChangedEventArgs : EventArgs
    {
        public long CurrentProgress { get; set; }

        public long TotalProgress { get; set; }
    }

    public class UploadComplatedEventArgs : EventArgs
    {
    }
}
