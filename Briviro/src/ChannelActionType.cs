namespace Briviro
{
    /// <summary>
    /// 渠道统计类型
    /// </summary>
    public enum ChannelActionType
    {
        /// <summary>
        /// 激活
        /// </summary>
        Register = 1111001,

        /// <summary>
        /// 认证
        /// </summary>
        Certificate = 1111002,

        /// <summary>
        /// 下载 
        /// </summary>
        Download = 1111003,

        /// <summary>
        /// 安装 
        /// </summary>
        Install = 1111005
    }
}
