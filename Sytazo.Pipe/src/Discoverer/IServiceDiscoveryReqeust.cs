namespace Sytazo.Pipe.Discoverer
{
    /// <summary>
    /// 服务发现协议请求
    /// </summary>
    public interface IServiceDiscoveryReqeust
    {
        /// <summary>
        /// 转换成二进制
        /// </summary>
        /// <returns>二进制</returns>
        byte[] ToBinary();
    }
}
