namespace Sytazo.Net.WebServices.Briviro;

/// <summary>
/// Values run upward from Lowest = 0 to Highest, so priorities can be compared with &lt; and &gt;.
/// </summary>
public enum ErrorPriority
{
    /// <summary>
    /// 最低级，无关紧要
    /// </summary>
    Lowest,

    /// <summary>
    /// 低于正常水平
    /// </summary>
    BelowNormal,

    /// <summary>
    /// 普通水平
    /// </summary>
    Normal,

    /// <summary>
    /// 高于正常水平
    /// </summary>
    AboveNormal,

    /// <summary>
    /// 最严重
    /// </summary>
    Highest
}
