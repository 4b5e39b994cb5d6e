namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// Socket会话
    /// </summary>
    public interface ISocketSession : ISocketClient
    {
        /// <summary>
        /// 会话ID
        /// </summary>
        string SessionId { get; set; }
    }
}
