/*
 * Sends one HTTP request with a byte body and returns the response text; every task post goes
 * through it.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Briviro.Utils
{
    internal static class HttpUtil
    {
        internal static string Post(string url, string requestMethod, string contentType, Dictionary<string, string> headers, byte[] postData, int timeout)
        {
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            Stream requestStream = null;

            try
            {
                webRequest = (HttpWebRequest)WebRequest.Create(url);
                // headers must be non-null; an empty dictionary adds nothing.
                foreach (var header in headers)
                {
                    webRequest.Headers.Add(header.Key, header.Value);
                }
                webRequest.Method = requestMethod;
                webRequest.ContentType = contentType;
                // The length is fixed before the body is written in one write, so a null body
                // throws here.
                webRequest.ContentLength = postData.Length;
                // Timeout covers getting the request stream and the response, and ReadWriteTimeout
                // covers each read or write; both are in milliseconds.
                webRequest.Timeout = timeout;
                webRequest.ReadWriteTimeout = timeout;

                requestStream = webRequest.GetRequestStream();
                requestStream.Write(postData, 0, postData.Length);

                // GetResponse throws WebException for error statuses and timeouts. Nothing here
                // catches it, so callers decide what to do.
                webResponse = (HttpWebResponse)webRequest.GetResponse();

                var result = string.Empty;

                using (var stream = webResponse.GetResponseStream())
                {
                    // A missing response stream yields an empty string, which callers treat as
                    // failure.
                    if (stream == null)
                        return result;

                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                return result;
            }
            finally
            {
                // Cleanup runs on both success and exception.
                if (requestStream != null)
                {
                    requestStream.Close();
                }
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
        }
    }
}
