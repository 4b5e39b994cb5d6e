namespace Sytazo.Net.WebServices.Courseware;

/// <summary>
/// Ok is 0. Code 2004 has the name IllegalArgument but its own summary says unauthorised, so go by
/// the number. CoursewareIsLatest (4103) is a state, not a real failure.
/// </summary>
public enum CoursewareHttpResponseCode
{
    /// <summary>
    /// 操作成功。
    /// </summary>
    Ok = 0,

    /// <summary>
    /// 服务器错误，无法连接到服务器或KingCloud-API服务异常。
    /// </summary>
    ServerError = 1001,

    /// <summary>
    /// 非法的URL形式，请检查URL格式。
    /// </summary>
    IllegalUrl = 1010,

    /// <summary>
    /// 未经授权，未经授权的请求将会被拦截。
    /// </summary>
    IllegalArgument = 2004,

    /// <summary>
    /// 未知错误。
    /// </summary>
    UnknowError = 4000,

    /// <summary>
    /// 认证失败，UUA认证失败等错误或UUA认证不通过。
    /// </summary>
    AuthFail = 4001,

    /// <summary>
    /// 课件或IWB格式不存在。
    /// </summary>
    CoursewareNotFound = 4101,

    /// <summary>
    /// 课件或IWB格式冲突。
    /// </summary>
    CoursewareConflict = 4102,

    /// <summary>
    /// 已是最新版本，为已经是最新版本。
    /// </summary>
    CoursewareIsLatest = 4103,

    /// <summary>
    /// 课件内容已修改且未推送，请先推送修改的课件内容。
    /// </summary>
    CoursewareNeedPush = 4104,

    /// <summary>
    /// 课件历史版本不存在，请检查课件ID是否正确。
    /// </summary>
    CoursewareVersionNotFound = 4105,

    /// <summary>
    /// 创建课件时指定的文件类型非法。
    /// </summary>
    InvalidFileType = 4201,

    /// <summary>
    /// 服务器忙碌，服务器无法对文件进行操作，请等待一段时间后重试。
    /// </summary>
    ServerBusy = 4301,

    /// <summary>
    /// 用户云空间不足，该帐号下的素材文件项目数或文件大小已经达到上限。
    /// </summary>
    CloudSpaceSizeLimit = 4510,
}
