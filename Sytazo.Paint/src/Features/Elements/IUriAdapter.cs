using System;

namespace Sytazo.Paint.Features.Elements;

/// <summary>
/// Uri适配器
/// </summary>
public interface IUriAdapter
{
    /// <summary>
    /// 对Uri进行适配
    /// </summary>
    Uri? Adapt(Uri? uri);

    /// <summary>
    /// 对Uri进行反向适配
    /// </summary>
    Uri? ReverseAdapt(Uri? uri);
}
