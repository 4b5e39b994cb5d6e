namespace Sytazo.Pipe.Discoverer
{
    /// <summary>
    /// 服务发现协议响应
    /// </summary>
    public interface IServiceDiscoveryReply
    {
        /// <summary>
        /// 转换成二进制数据
        /// </summary>
        /// <returns>二进制数据</returns>
        byte[] ToBinary();
    }
}
