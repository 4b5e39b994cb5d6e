namespace Sytazo.Pipe.Http
{
    /// <summary>
    /// 表示请求类型
    /// </summary>
    public enum ReqeustType
    {
        /// <summary>
        /// GET
        /// </summary>
        Get,

        /// <summary>
        /// POST
        /// </summary>
        Post
    }
}
