/*
 * Holds one process-wide IUriAdapter and passes media URIs through it in either direction. When no
 * adapter is injected, both methods return the URI unchanged. Injecting again replaces the
 * previous adapter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Sytazo.Paint.Features.Elements;

namespace Sytazo.Paint.Media;


/// <summary>
/// Uri适配器工厂，供Paint主程序初始化
/// </summary>
public static class MediaUriAdapterFactory
{
    private static IUriAdapter? _uriAdapter;

    /// <summary>
    /// 注入Uri适配器，用于对视频的Uri进行适配
    /// </summary>
    public static void InjectUriAdapter(IUriAdapter uriAdapter)
    {
        _uriAdapter = uriAdapter;
    }

    /// <summary>
    /// 对Uri进行适配
    /// </summary>
    [return: NotNullIfNotNull("uri")]
    public static Uri? AdaptUri(Uri? uri)
    {
        if (_uriAdapter == null)
            return uri;
        // The non-null promise for non-null input holds only if the injected Adapt keeps it.
        return _uriAdapter.Adapt(uri);
    }

    /// <summary>
    /// 对Uri进行反向适配
    /// </summary>
    public static Uri? ReverseAdaptUri(Uri? uri)
    {
        if (_uriAdapter == null)
            return uri;
        return _uriAdapter.ReverseAdapt(uri);
    }
}
