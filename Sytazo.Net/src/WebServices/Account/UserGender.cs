namespace Sytazo.Net.WebServices.Account;

/// <summary>
/// Confidential is 0, so an unset gender reads as confidential.
/// </summary>
public enum UserGender
{
    /// <summary>
    /// 保密
    /// </summary>
    Confidential,

    /// <summary>
    /// 男性
    /// </summary>
    Male,

    /// <summary>
    /// 女性
    /// </summary>
    Female
}
