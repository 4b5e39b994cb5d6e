namespace Sytazo.Pipe
{
    /// <summary>
    /// 广播数据包
    /// </summary>
    public interface IBroadcastBytePipe:IBytePipe
    {
        /// <summary>
        /// 广播数据
        /// </summary>
        /// <param name="data">数据</param>
        void Broadcast(byte[] data);
    }
}
