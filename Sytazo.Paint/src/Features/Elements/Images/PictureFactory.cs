/*
 * Maps lowercase file extensions to ordered lists of adapter creators, and builds the adapter for
 * a file by trying those creators in turn. Built-in entries cover common raster formats with
 * BitmapAdapter; gif tries AnimationImageAdapter before BitmapAdapter. Registration appends
 * creators to an extension's list and removes that extension from a static forbidden set that
 * MaySupport consults. Every entry point normalizes its argument through
 * ExtractExtensionWithVerify, so a full file name and a bare extension are treated alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Sytazo.Paint.Images;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint.Features.Elements.Images;

public class PictureFactory
{
    private readonly Dictionary<string, PictureAdapterCreators> _pictureAdapters;

    public PictureFactory()
    {
        // One creator instance is shared by every non-gif entry and by the gif fallback.
        var normalAdapterCreator = new PictureAdapterCreator(typeof(BitmapAdapter), () => new BitmapAdapter());

        _pictureAdapters = new Dictionary<string, PictureAdapterCreators>
        {
            { "gif", new PictureAdapterCreators { new PictureAdapterCreator(typeof(AnimationImageAdapter), () => new AnimationImageAdapter()), normalAdapterCreator } },
            { "bmp", new PictureAdapterCreators { normalAdapterCreator } },
            { "jpg", new PictureAdapterCreators { normalAdapterCreator } },
            { "jpeg", new PictureAdapterCreators { normalAdapterCreator } },
            { "jpe", new PictureAdapterCreators { normalAdapterCreator } },
            { "png", new PictureAdapterCreators { normalAdapterCreator } },
            { "pns", new PictureAdapterCreators { normalAdapterCreator } },
            { "tif", new PictureAdapterCreators { normalAdapterCreator } },
            { "tiff", new PictureAdapterCreators { normalAdapterCreator } },
        };
    }

    public bool MaySupport([NotNull] string fileExtension)
    {
        fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
        // True for any registered extension and also for any unregistered one outside the
        // forbidden set: "webp" gives true, while "psd" gives false until something registers it.
        return _pictureAdapters.ContainsKey(fileExtension) || !_forbiddenFileExtensions.Contains(fileExtension);
    }

    public bool IsRegistered([NotNull] string fileExtension)
    {
        fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
        return _pictureAdapters.ContainsKey(fileExtension);
    }

    /// <summary>
    /// Static, so a registration on any PictureFactory removes the extension from this set for all
    /// instances.
    /// </summary>
    private static readonly HashSet<string> _forbiddenFileExtensions = new()
    {
        "emf", "wmf", "psd", "pdd", "psb", "eps", "rle", "dib", "dcm", "dc3", "dic", "iff", "tdi", "jpf",
        "jpx", "jp2", "j2c", "j2k", "jpc", "jps", "pcx", "pdf", "pdp", "raw", "pxr", "pbm", "pgm", "ppm",
        "pnm", "pfm", "pam", "sct", "tga", "vda", "icb", "vst", "mpo",
    };

    /// <summary>
    /// 复用[相同格式]的[控制元素适配器]
    /// </summary>
    /// <param name="fileName1"> 适配的文件名1</param>
    /// <param name="fileName2"> 适配的文件名2</param>
    /// <returns>能否适配</returns>
    internal bool AreSameAdapterType(string fileName1, string fileName2)
    {
        // Only the first registered creator per extension is compared; an unregistered extension
        // throws KeyNotFoundException from GetRegisteredAdapterTypes.
        var creator1 = GetRegisteredAdapterTypes(fileName1).FirstOrDefault();
        var creator2 = GetRegisteredAdapterTypes(fileName2).FirstOrDefault();

        // "a.png" and "b.jpg" both map first to BitmapAdapter and give true; "a.gif" maps first to
        // AnimationImageAdapter and gives false against "b.png".
        return creator1?.PictureAdapterType == creator2?.PictureAdapterType;
    }
    /// <summary>
    /// 适配 控制元素获取适配器是否相同
    /// 【如果是从图片格式到图片格式，可以不重新创建。如果是到动态图，就需要重新创建。】
    /// </summary>
    internal bool AreSameAdapterType(PictureAdapter adapter, string newName)
    {
        var originalAdapter = GetRegisteredAdapterTypes(adapter.FileInfo!.Name).FirstOrDefault();
        var newAdapter = GetRegisteredAdapterTypes(newName).FirstOrDefault();
        if (originalAdapter is not null
          && newAdapter is not null
          && originalAdapter.PictureAdapterType == newAdapter.PictureAdapterType)
        {
            var adapterType = adapter.GetType();
            // Even when both extensions share a first adapter type, the live adapter must be that
            // type or derive from it and must accept the new file. So changing a gif to a
            // single-frame gif returns false and the adapter is rebuilt.
            if ((adapterType == originalAdapter.PictureAdapterType || adapterType.IsSubclassOf(originalAdapter.PictureAdapterType))
              && adapter.CanHandle(newName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// [obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
    /// </summary>
    [Obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
    public void RegisterAdapter<T>([NotNull] string fileExtension) where T : PictureAdapter
    {
        fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
        RegisterAdapterPrivate(fileExtension, typeof(T));
    }
    /// <summary>
    /// [obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
    /// </summary>
    /// <param name="fileExtension"></param>
    /// <param name="adapterType"></param>
    [Obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
    public void RegisterAdapter([NotNull] string fileExtension, [NotNull] Type adapterType)
    {
        fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
        if (adapterType == null)
        {
            throw new ArgumentNullException(nameof(adapterType));
        }
        if (!adapterType.IsSubclassOf(typeof(PictureAdapter)))
        {
            throw new ArgumentException($"{adapterType} is not subclass of {nameof(PictureAdapter)}.", nameof(adapterType));
        }

        RegisterAdapterPrivate(fileExtension, adapterType);
    }
    public void RegisterPictureAdapter<T>(string fileExtension) where T : PictureAdapter, new()
    {
        fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
        // The new T() delegate lets creation skip Activator.CreateInstance.
        RegisterAdapterPrivate(fileExtension, typeof(T), () => new T());
    }

    internal PictureAdapter? CreateAdapter([NotNull] string fileName)
    {
        // Select is lazy, so creators run one at a time and stop at the first adapter whose
        // CanHandle accepts the file. Rejected adapters are discarded, null comes back if none
        // accepts, and an unregistered extension throws.
        var adapter = GetRegisteredAdapterTypes(fileName)
                     .Select(temp => temp.CreatePictureAdapter())
                     .FirstOrDefault(temp => temp.CanHandle(fileName));
        return adapter;
    }

    private void RegisterAdapterPrivate([NotNull] string fileExtension, [NotNull] Type adapterType, Func<PictureAdapter>? creator = null)
    {
        // A repeated registration goes to the end of the list, so it is tried after the built-in
        // creators, not instead of them.
        if (_pictureAdapters.ContainsKey(fileExtension))
        {
            _pictureAdapters[fileExtension].Add(new PictureAdapterCreator(adapterType, creator));
        }
        else
        {
            _pictureAdapters.Add(fileExtension, new PictureAdapterCreators
            {
                new PictureAdapterCreator(adapterType, creator),
            });
        }

        if (_forbiddenFileExtensions.Contains(fileExtension))
        {
            _forbiddenFileExtensions.Remove(fileExtension);
        }
    }

    [NotNull]
    private PictureAdapterCreators GetRegisteredAdapterTypes([NotNull] string fileName)
    {
        string fileExtension = ExtractExtensionWithVerify(fileName, nameof(fileName));
        if (_pictureAdapters.TryGetValue(fileExtension, out var adapters))
        {
            return adapters;
        }

        throw new KeyNotFoundException($"File extension {fileExtension} is not registered for {nameof(PictureAdapter)}.");
    }

    [NotNull]
    private static string ExtractExtensionWithVerify(string fileNameOrExtension, string paramName)
    {
        VerifyNotEmptyOrWhiteSpaceString(fileNameOrExtension, paramName);
        return ExtractExtension(fileNameOrExtension);
    }

    // ReSharper disable once InconsistentNaming
    [DebuggerStepThrough]
    private static void VerifyNotEmptyOrWhiteSpaceString(string @string, string paramName)
    {
        if (string.IsNullOrWhiteSpace(@string))
        {
            throw new ArgumentException($"Param {paramName} is an empty " + nameof(@string) + ".", paramName);
        }
    }


    [NotNull]
    private static string ExtractExtension(string fileName)
    {
        var extension = Path.GetExtension(fileName);
        // Drops the dot and lowercases: "a.PNG" gives "png"; with no extension the input is the
        // extension, so "PNG" gives "png" too.
        extension = string.IsNullOrEmpty(extension) ? null : extension[1..].ToLowerInvariant();
        return extension ?? fileName.ToLowerInvariant();
    }
}
