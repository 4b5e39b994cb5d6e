namespace Sytazo.Net.WebServices.Account.MelnoZa;

/// <summary>
/// MelnoZa账号系统接口
/// </summary>
public interface ITouchAccountService
{
    /// <summary>
    /// 生成图形验证码
    /// </summary>
    /// <returns>图形验证码生成结果</returns>
    Task<GenerateCheckCodeHttpResponse> GenerateCheckCodeAsync();

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="userName">用户名/手机号</param>
    /// <param name="password">密码</param>
    /// <returns>登录结果</returns>
    Task<LoginAccountResponse> LoginAsync(string userName, string password);

    /// <summary>
    /// 发送手机验证码
    /// 接口要求：同一个用户发送间隔不能小于60秒，手机号一天不超过1次。IP一天不超过5次
    /// </summary>
    /// <param name="mobile">手机号</param>
    /// <param name="actionCode">验证码类型</param>
    /// <param name="captcha">前端凭证验证码结果</param>
    /// <returns></returns>
    Task<AccountHttpResponse> SendValidateCodeAsync(string mobile, int actionCode, string captcha);

    /// <summary>
    /// 校验手机验证码
    /// </summary>
    /// <param name="mobile">手机号</param>
    /// <param name="actionCode">验证码类型</param>
    /// <param name="validateCode">验证码</param>
    /// <returns></returns>
    Task<AccountHttpResponse> CheckValidateCodeAsync(string mobile, int actionCode, string validateCode);

    /// <summary>
    /// 绑定手机号
    /// </summary>
    /// <param name="mobile">绑定的手机号</param>
    /// <param name="validateCode">手机号已被绑定到其它账户时，对旧的被绑定账户请求解绑的验证码</param>
    /// <returns></returns>
    Task<AccountHttpResponse> BindPhoneAsync(string mobile, string validateCode);
}
