using System.Net;

namespace Sytazo.Net.WebServices.Files.Utils;

/// <summary>
/// WebClient that asks for the bytes from a given offset on (Range: bytes=offset-).
/// </summary>
internal class WebClientForResume : WebClient
{
    private long _range;

    public WebClientForResume(long range)
    {
        _range = range;
    }

    /// <summary>设置之后请求的起始字节；0 表示请求整个文件。</summary>
    public void SetHeaderRange(long range)
    {
        _range = range;
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        var request = base.GetWebRequest(address);
        if (_range > 0 && request is HttpWebRequest httpWebRequest)
        {
            httpWebRequest.AddRange(_range);
        }
        return request;
    }
}
