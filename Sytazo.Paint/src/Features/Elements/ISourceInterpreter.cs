using System;
using System.Threading.Tasks;

namespace Sytazo.Paint.Features.Elements;

/// <summary>
/// 资源解释器
/// </summary>
public interface ISourceInterpreter
{
    /// <summary>
    /// 判断是否匹配
    /// </summary>
    bool IsMatch(Uri source);

    /// <summary>
    /// 将Uri转换为本地磁盘中的资源地址
    /// </summary>
    Uri ParseSource(Uri source);
    
    /// <summary>
    /// 将Uri转换为本地磁盘中的资源地址
    /// </summary>
    Task<Uri> ParseSourceAsync(Uri source);
}
