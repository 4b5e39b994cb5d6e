namespace Sytazo.WebService.Feedback
{
    /// <summary>
    /// 反馈渠道
    /// </summary>
    public enum FeedbackChannel
    {
        /// <summary>
        /// APP端反馈
        /// </summary>
        App = 6,

        /// <summary>
        /// Web端反馈
        /// </summary>
        Web = 7,

        /// <summary>
        /// 客户端反馈
        /// </summary>
        Pc = 8
    }
}
