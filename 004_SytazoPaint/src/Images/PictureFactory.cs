/*
 * Maps file extensions to picture adapter types and creates adapters for files. The constructor
 * registers gif to the animation adapter and each known bitmap extension to the bitmap adapter.
 * Registering another extension also takes it out of the known-unsupported set. Every lookup
 * accepts either a full file name or a bare extension and compares it in lower case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Pictures;

namespace Sytazo.Paint.Images
{
    public class PictureFactory
    {
        /// <summary>
        /// Static and shared by every instance, so removing an entry from KnownUnsupportedFiles
        /// affects all factories.
        /// </summary>
        private static readonly HashSet<string> KnownSupportedBitmapFiles = new HashSet<string> { "bmp", "jpg", "jpeg", "jpe", "png", "pns", "tif", "tiff" };

        private static readonly HashSet<string> KnownUnsupportedFiles = new HashSet<string>
        {
            "emf",
            "wmf",
            "psd",
            "pdd",
            "psb",
            "eps",
            "rle",
            "dib",
            "dcm",
            "dc3",
            "dic",
            "iff",
            "tdi",
            "jpf",
            "jpx",
            "jp2",
            "j2c",
            "j2k",
            "jpc",
            "jps",
            "pcx",
            "pdf",
            "pdp",
            "raw",
            "pxr",
            "pbm",
            "pgm",
            "ppm",
            "pnm",
            "pfm",
            "pam",
            "sct",
            "tga",
            "vda",
            "icb",
            "vst",
            "mpo"
        };

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering an extension that already has
        /// an adapter, png for example, throws ArgumentException.
        /// </summary>
        private readonly Dictionary<string, Type> _adapterCreationDictionary = new Dictionary<string, Type>();

        public PictureFactory()
        {
            _adapterCreationDictionary.Add("gif", typeof(AnimationImageAdapter));
            foreach (var value in KnownSupportedBitmapFiles)
            {
                _adapterCreationDictionary.Add(value, typeof(BitmapAdapter));
            }
        }

        /// <summary>
        /// Deliberately optimistic. For example, "x.png" gives true because it is registered,
        /// "x.psd" gives false because it is known unsupported, and "x.xyz" gives true.
        /// </summary>
        public bool MaySupport([NotNull]string fileExtension)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            return _adapterCreationDictionary.ContainsKey(fileExtension) || !KnownUnsupportedFiles.Contains(fileExtension);
        }

        public bool IsRegistered([NotNull]string fileExtension)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            return _adapterCreationDictionary.ContainsKey(fileExtension);
        }

        /// <summary>
        /// Throws KeyNotFoundException when either file's extension is unregistered, instead of
        /// returning false.
        /// </summary>
        internal bool AreSameAdapterType(string fileName1, string fileName2)
        {
            //获取两个文件的类型
            var type1 = GetRegisteredAdapterType(fileName1);
            var type2 = GetRegisteredAdapterType(fileName2);

            return type1 == type2;
        }

        public void RegisterAdapter<T>([NotNull]string fileExtension)
            where T : PictureAdapter
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            RegisterAdapterPrivate(fileExtension, typeof(T));
        }

        public void RegisterAdapter([NotNull]string fileExtension, [NotNull]Type adapterType)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            if (adapterType == null)
            {
                throw new ArgumentNullException(nameof(adapterType));
            }
            // IsSubclassOf is false for PictureAdapter itself, so only derived types pass this
            // check.
            if (!adapterType.IsSubclassOf(typeof(PictureAdapter)))
            {
                throw new ArgumentException($"{adapterType} is not subclass of {nameof(PictureAdapter)}.", nameof(adapterType));
            }
            RegisterAdapterPrivate(fileExtension, adapterType);
        }

        internal PictureAdapter CreateAdapter([NotNull]string fileName)
        {
            // Activator.CreateInstance needs a public parameterless constructor on the registered
            // type and throws otherwise.
            return (PictureAdapter)Activator.CreateInstance(GetRegisteredAdapterType(fileName));
        }

        private void RegisterAdapterPrivate([NotNull]string fileExtension, [NotNull]Type adapterType)
        {
            // Add throws on a duplicate before the unsupported set is touched, so a failed
            // registration leaves that set unchanged.
            _adapterCreationDictionary.Add(fileExtension, adapterType);
            if (KnownUnsupportedFiles.Contains(fileExtension))
            {
                KnownUnsupportedFiles.Remove(fileExtension);
            }
        }

        [NotNull]
        private Type GetRegisteredAdapterType([NotNull]string fileName)
        {
            var extension = ExtractExtensionWithVerify(fileName, nameof(fileName));

            if (_adapterCreationDictionary.TryGetValue(extension, out var adapterType))
            {
                return adapterType;
            }
            throw new KeyNotFoundException($"File extension {extension} is not registered for {nameof(PictureAdapter)}.");
        }

        [NotNull]
        private static string ExtractExtensionWithVerify(string fileNameOrExtension, string paramName)
        {
            VerifyNotEmptyString(fileNameOrExtension, paramName);
            return ExtractExtension(fileNameOrExtension);
        }

        [DebuggerStepThrough]
        private static void VerifyNotEmptyString(string @string, string paramName)
        {
            if (@string == null)
            {
                throw new ArgumentNullException(paramName);
            }
            // The null case is already handled above, so this branch catches only the empty
            // string.
            if (string.IsNullOrEmpty(@string))
            {
                throw new ArgumentException($"Param {paramName} is an empty string.", paramName);
            }
        }

        [NotNull]
        private static string ExtractExtension(string fileName)
        {
            //1、提取文件扩展名
            //2、若只是文件扩展名，则无法提取后缀名，返回原来的文件名（即后缀名）
            var extension = Path.GetExtension(fileName);
            // Path.GetExtension keeps the leading dot, which Substring removes. Example: "a\b.JPG"
            // gives "jpg". A bare "PNG" has no extension, so the whole input is lower-cased to
            // "png".
            extension = string.IsNullOrEmpty(extension) ? null : extension.Substring(1).ToLowerInvariant();
            return extension ?? fileName.ToLowerInvariant();
        }
    }
}
