using Sytazo.Pipe.Http;

namespace Sytazo.Pipe
{
    /// <summary>
    /// Http连接数据包
    /// </summary>
    public interface IHttpPipe
    {
        /// <summary>
        /// 发送一个Http的Get请求
        /// </summary>
        /// <typeparam name="TRequest">请求数据类型</typeparam>
        /// <typeparam name="TResponse">响应数据类型</typeparam>
        /// <param name="request">请求数据</param>
        /// <returns>响应数据</returns>
        TResponse Get<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new();

        /// <summary>
        /// 同步发送一个Http的Post请求
        /// </summary>
        /// <typeparam name="TRequest">请求数据类型</typeparam>
        /// <typeparam name="TResponse">响应数据类型</typeparam>
        /// <param name="request">请求数据</param>
        /// <returns>响应数据</returns>
        TResponse Post<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new();

        /// <summary>
        /// 异步发送一个HTTP的Post请求
        /// </summary>
        /// <typeparam name="TRequest">请求数据类型</typeparam>
        /// <typeparam name="TResponse">响应数据类型</typeparam>
        /// <param name="request">请求数据</param>
        /// <returns>响应数据</returns>
        TResponse PostAync<TRequest, TResponse>(TRequest request)
            where TRequest : RequestBase
            where TResponse : ResponseBase, new();

        /// <summary>
        /// 上传文件请求
        /// </summary>
        /// <typeparam name="TRequest">请求数据</typeparam>
        /// <typeparam name="TResponse">响应数据</typeparam>
        /// <param name="request">上传请求</param>
        /// <returns>响应数据</returns>
        TResponse UploadFile<TRequest, TResponse>(TRequest request)
            where TRequest : UploadFileRequest
            where TResponse : ResponseBase, new();
    }
}
