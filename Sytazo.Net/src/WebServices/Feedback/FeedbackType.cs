namespace Sytazo.Net.WebServices.Feedback;

/// <summary>
/// Starts at 1, so 0 is not a valid type.
/// </summary>
public enum FeedbackType
{
    /// <summary>
    /// 问题反馈
    /// </summary>
    Probliem = 1,

    /// <summary>
    /// 建议
    /// </summary>
    Suggestion = 2,

    /// <summary>
    /// 评价
    /// </summary>
    Rate = 3
}
