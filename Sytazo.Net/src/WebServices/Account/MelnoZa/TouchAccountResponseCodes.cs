namespace Sytazo.Net.WebServices.Account.MelnoZa;

/// <summary>
/// Ok is 0 here, not 200. Default (-2) is a local value meaning no code has been set yet.
/// </summary>
public enum TouchAccountResponseCodes : int
{
    /// <summary>
    /// 默认值
    /// </summary>
    Default = -2,

    /// <summary>
    /// 未知错误
    /// </summary>
    Unknow = -1,

    /// <summary>
    /// 服务端出错
    /// </summary>
    ServerError = 50000,

    /// <summary>
    /// 账号或密码错误
    /// </summary>
    UserNameOrPasswordIncorrect = 40300,

    /// <summary>
    /// 登陆态需要设置浏览器cookie或者token头
    /// </summary>
    IllegalId = 40002,

    /// <summary>
    /// 验证码核对错误
    /// </summary>
    CaptchaError = 40203,

    /// <summary>
    /// appName不合法或无权限，需联系sso administrators沟通
    /// </summary>
    AppNameError = 40302,

    /// <summary>
    /// 参数类型错误
    /// </summary>
    ArgumentError = 40304,

    /// <summary>
    /// 操作成功
    /// </summary>
    Ok = 0
}
