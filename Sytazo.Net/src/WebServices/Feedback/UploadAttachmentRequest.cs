/*
 * A feedback upload that posts to "/file/attachments" under the form field "attachment".
 */
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices.Feedback;

[Request("/file/attachments")]
internal class UploadAttachmentRequest : FeedbackUploadFileRequest
{
    public override string FileKey
    {
        get { return "attachment"; }
    }
}
