namespace Sytazo.Net.WebServices.Account;

using Sytazo.Net.Http;

/// <summary>
/// 账户系统请求的基类：接口地址取自 [Request]，[DataMember] 属性以表单发送。
/// </summary>
internal abstract class AccountHttpRequest : FormsRequest
{
}
