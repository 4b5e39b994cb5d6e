/*
 * A feedback upload that posts to "/file/pics" under the form field "picture".
 */
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices.Feedback;

[Request("/file/pics")]
internal class UploadPictueRequest : FeedbackUploadFileRequest
{
    public override string FileKey
    {
        get { return "picture"; }
    }
}
