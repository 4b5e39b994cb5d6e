/*
 * Runs HTTP calls for typed requests and turns each outcome into a typed response. Every public
 * method calls the PreRequest hook, then hands a transport call to HandleRequest. HandleRequest
 * parses a non-empty reply through the subclass's ParseResponse and returns a blank response for
 * an empty one. It maps exceptions to an ErrorCode instead of throwing them. PostAync also blocks
 * the caller: HttpPostAync waits on an event until the async callback fires or the timeout runs
 * out.
 */
using System;
using System.Threading;

namespace Sytazo.Pipe.Http
{
    public abstract class HttpPipe : IHttpPipe
    {
        protected abstract TResponse ParseResponse<TResponse>(string html)
            where TResponse : ResponseBase, new();

        public TResponse Get<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new()
        {
            PreRequest(request);
            // URL building runs inside the lambda, so an exception from GetRequestUrl is caught by
            // HandleRequest rather than reaching the caller.
            return HandleRequest<TResponse>(() => HttpUtility.Get(request.GetRequestUrl(), request.TimeOut));
        }

        public TResponse Post<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new()
        {
            PreRequest(request);
            return HandleRequest<TResponse>(() => HttpUtility
                .Post(request.GetRequestUrl(), request.GetRequestData(), request.TimeOut));
        }

        public TResponse PostAync<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new()
        {
            PreRequest(request);
            return HandleRequest<TResponse>(() => HttpPostAync(request.GetRequestUrl(), request.GetRequestData(),
                request.TimeOut));
        }

        public TResponse UploadFile<TRequest, TResponse>(TRequest request)
            where TRequest : UploadFileRequest
            where TResponse : ResponseBase, new()
        {
            PreRequest(request);
            return HandleRequest<TResponse>
                (() =>
                {
                    // GetParams is also evaluated inside the lambda, and UpdateProgress is passed
                    // as the progress callback.
                    return HttpUtility.UploadFile(request.GetRequestUrl(), request.FilePath, request.GetParams(),
                        request.UpdateProgress);
                });
        }

        public TResponse DownloadFile<TRequest, TResponse>(TRequest request)
            where TRequest : DownloadFileRequest
            where TResponse : ResponseBase, new()
        {
            PreRequest(request);
            return HandleRequest<TResponse>
                (() =>
                {
                    var savePath = request.SavePath;
                    HttpUtility.DownloadFile(request.GetRequestUrl(), savePath, request.GetRequestData(),
                        request.UpdateProgress);
                    // Returning null makes HandleRequest give back a default TResponse without
                    // parsing, so a finished download leaves ErrorCode at its default value.
                    return null;
                });
        }

        private static string HttpPostAync(string url, byte[] postData, int timeOut)
        {
            // Each call has its own reply text and event, so a concurrent call, or the late reply
            // of an earlier call that timed out, cannot signal this one or change its reply.
            var responseHtml = string.Empty;
            var responseManualResetEvent = new ManualResetEvent(false);
            // This runs when the async post finishes. A null or empty reply leaves responseHtml as
            // the empty string. The event is set either way, so the waiting caller wakes.
            HttpUtility.PostAync(url, postData, timeOut, (html) =>
            {
                if (!string.IsNullOrEmpty(html))
                {
                    responseHtml = html;
                }

                responseManualResetEvent.Set();
            });
            // WaitOne reads TimeOut as milliseconds; the WebException thrown on expiry is mapped
            // by HandleRequest to ErrorCode.WebError, not ErrorCode.TimeOut.
            if (!responseManualResetEvent.WaitOne(timeOut))
            {
                //如果接收时间超过指定时间，TimeOut设置，抛出WebException
                throw new System.Net.WebException();
            }
            return responseHtml;
        }

        private TResponse HandleRequest<TResponse>(Func<string> requestFunc)
            where TResponse : ResponseBase, new()
        {
            try
            {
                var responseHtml = requestFunc.Invoke();
                // An empty or null reply skips the parser entirely; exceptions thrown by
                // ParseResponse fall into the same catch clauses as transport errors.
                return string.IsNullOrEmpty(responseHtml)
                    ? new TResponse()
                    : ParseResponse<TResponse>(responseHtml);
            }
            catch (TimeoutException)
            {
                return new TResponse
                {
                    ErrorCode = ErrorCode.TimeOut
                };
            }
            catch (System.Net.WebException)
            {
                return new TResponse
                {
                    ErrorCode = ErrorCode.WebError
                };
            }
            catch (System.UriFormatException)
            {
                return new TResponse
                {
                    ErrorCode = ErrorCode.InvalidUri
                };
            }
            catch (Exception)
            {
                // Anything not matched above, parser failures included, ends as ErrorCode.Unknow.
                return new TResponse
                {
                    ErrorCode = ErrorCode.Unknow
                };
            }
        }

        /// <summary>
        /// Runs before HandleRequest's try block, so an exception thrown by an override propagates
        /// to the caller.
        /// </summary>
        protected virtual void PreRequest(RequestBase request)
        {
        }
    }
}
