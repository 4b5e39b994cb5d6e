namespace Sytazo.Net.WebServices.CloudDisk;

/// <summary>
/// 云盘服务
/// </summary>
public interface ICloudDiskWebService
{
    /// <summary>
    /// 在当前路径下创建文件夹
    /// </summary>
    /// <param name="name">文件夹名</param>
    /// <param name="parentId">父目录ID,为""或null时表示根节点</param>
    /// <returns></returns>
    Task<CreateDirectoryResponse> CreateDirectoryAsync(string name, string parentId);

    /// <summary>
    /// 修改文件夹名称
    /// </summary>
    /// <param name="directoryId">文件夹id</param>
    /// <param name="name">文件夹名</param>
    /// <returns></returns>
    Task<UpdateDirectoryResponse> UpdateDirectoryNameAsync(string directoryId, string name);

    /// <summary>
    /// 移动文件或文件夹
    /// </summary>
    /// <param name="sources">要移动的文件或文件夹, uid列表，最大 10000</param>
    /// <param name="targetId">目标文件夹id，传 "" 或 null 时移动至根目录</param>
    /// <returns></returns>
    Task<MoveFileOrDirectoryResponse> MoveFileOrDirectoryAsync(IList<string> sources, string targetId);

    /// <summary>
    /// 上传文件至根目录
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="progress"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<UploadFileResponse> UploadFileAsync(string filePath, IProgress<UploadFileProgress>? progress, CancellationToken cancellationToken);

    /// <summary>
    /// 上传文件至指定目录
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="directoryId"></param>
    /// <param name="progress"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<UploadFileResponse> UploadFileAsync(string filePath, string directoryId, IProgress<UploadFileProgress>? progress, CancellationToken cancellationToken);

    /// <summary>
    /// 当前路径下文件列表
    /// </summary>
    /// <param name="directoryId">文件夹id;传""或null时为根目录下</param>
    /// <param name="pageIndex">第几页，从1开始</param>
    /// <param name="pageSize">每页事项数量</param>
    /// <returns></returns>
    Task<GetFilesResponse> GetFilesAsync(string directoryId, int pageIndex, int pageSize);

    /// <summary>
    /// 获取文件详情
    /// </summary>
    /// <param name="fileId">文件id</param>
    /// <returns></returns>
    Task<GetFileDetailsResponse> GetFileDetailsAsync(string fileId);

    /// <summary>
    /// 删除文件或文件夹
    /// 当删除当前文件夹时，会递归删除当前文件夹下的所有子目录和文件
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    Task<DeleteFileOrDirectoryResponse> DeleteFileOrDirectoryAsync(string uid);

    /// <summary>
    /// 修改文件名称
    /// </summary>
    /// <param name="uid">文件id</param>
    /// <param name="name">文件名</param>
    /// <returns></returns>
    Task<UpdateFileResponse> UpdateFileAsync(string uid, string name);
}
