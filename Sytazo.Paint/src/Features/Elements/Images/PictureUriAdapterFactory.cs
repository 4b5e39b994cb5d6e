/*
 * Holds one process-wide IUriAdapter and passes URIs through its Adapt or ReverseAdapt. Until one
 * is injected, both calls return the URI unchanged, and a later injection replaces the earlier
 * one.
 */
using System;

namespace Sytazo.Paint.Features.Elements.Images;
public class PictureUriAdapterFactory
{
    //用于图片本地文件uri调整,用于防止userPath文件名过长出现的问题
    private static IUriAdapter? _uriAdapter;

    public static void InjectUriAdapter(IUriAdapter uriAdapter)
    {
        _uriAdapter = uriAdapter;
    }
    public static Uri AdaptUri(Uri uri)
    {
        if (_uriAdapter == null)
        {
            return uri;
        }
        return _uriAdapter.Adapt(uri);
    }

    public static Uri ReverseAdaptUri(Uri uri)
    {
        if (_uriAdapter == null)
        {
            return uri;
        }
        return _uriAdapter.ReverseAdapt(uri);
    }
}
