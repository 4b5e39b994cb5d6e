namespace Sytazo.Net.WebServices.Account;

/// <summary>
/// Ok is 0; a success test must not compare against 200. The negative values are local, never sent
/// by the server.
/// </summary>
public enum AccountResponseCodes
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
    /// 请求参数
    /// </summary>
    RequestParamsIllegal = 2004,

    /// <summary>
    /// 内部服务器错误。排查服务器日志，关联错误码: 23002 内部服务器错误。
    /// </summary>
    ServerException = 4000,

    /// <summary>
    /// 无效的Token。排查UUA token是否有效，关联错误码: 23005 token无效。
    /// </summary>
    TokenInvalid = 4001,

    /// <summary>
    /// fromToken不能为空
    /// </summary>
    TokenIsNull = 4011,

    /// <summary>
    /// 参数错误
    /// </summary>
    RequestArgError = 4901,

    /// <summary>
    /// 获取短信验证码出错
    /// </summary>
    ValidateCodeError = 4902,

    /// <summary>
    /// 短信验证码请求过多，请稍后再试
    /// </summary>
    TooManyRequests = 4903,

    /// <summary>
    /// 短信验证码错误/额度用尽，请重新获取
    /// </summary>
    ValidateCodeInvalid = 4904,

    /// <summary>
    /// 重复的账户dupUser，用手机号建账户时，如果账号被占用了，不予建账户，就会有这个errcode
    /// </summary>
    AccountAlreadyExists = 4905,

    /// <summary>
    /// 需要图形验证码，登录失败次数达到阈值，必须使用凭证(图形验证码)进行登录
    /// </summary>
    NeedCaptcha = 4906,

    /// <summary>
    /// 验证码错误
    /// </summary>
    CaptchaError = 4907,

    /// <summary>
    /// 账户不存在。用于手机号登录，或者账户绑定手机号等需要校验账户不存在的情况
    /// </summary>
    AccountNotExists = 4908,

    /// <summary>
    /// 密码不正确
    /// </summary>
    PasswordError = 4909,

    /// <summary>
    /// 手机号已绑定其他账户
    /// </summary>
    PhoneAlreadyExists = 4910,

    /// <summary>
    /// 身份认证失败
    /// </summary>
    IdentityError = 4914,

    /// <summary>
    /// 操作成功
    /// </summary>
    Ok = 0
}
