/*
 * A feedback file upload, giving its file path and the form field name.
 */
#region

using Sytazo.Net.Http;

#endregion

namespace Sytazo.Net.WebServices.Feedback;

internal class FeedbackUploadFileRequest : UploadFileRequest
{
    public virtual string FileKey
    {
        get { return "file"; }
    }

    public string FilePath { get; set; }
}
