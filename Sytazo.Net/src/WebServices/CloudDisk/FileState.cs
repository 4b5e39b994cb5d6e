namespace Sytazo.Net.WebServices.CloudDisk;

/// <summary>
/// Normal flow is Uploading, then Processing, then Finish. ProcessingFailed ends the flow and
/// Unknow is local.
/// </summary>
public enum FileState
{
    /// <summary>
    /// 未知
    /// </summary>
    Unknow = -1,

    /// <summary>
    /// 上传中
    /// </summary>
    Uploading = 1,

    /// <summary>
    /// 已上传 —— 上传成功，并已同步到下游业务系统，可查看
    /// </summary>
    Uploaded = 2,

    /// <summary>
    /// 处理中 —— 文件处理中，处理成功后会流转到 FINISH
    /// </summary>
    Processing = 3,

    /// <summary>
    /// 处理失败
    /// </summary>
    ProcessingFailed = 4,

    /// <summary>
    /// 已完成 —— 文件上传等处理流程已完成，文件可见
    /// </summary>
    Finish = 5,
}
