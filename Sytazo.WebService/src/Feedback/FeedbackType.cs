namespace Sytazo.WebService.Feedback
{
    /// <summary>
    /// 反馈类型
    /// </summary>
    public enum FeedbackType
    {
        /// <summary>
        /// 投诉
        /// </summary>
        Probliem = 1,
        /// <summary>
        /// 建议
        /// </summary>
        Suggestion = 2,
        /// <summary>
        /// 打分
        /// </summary>
        Rate = 3
    }
}
