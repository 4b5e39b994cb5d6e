/*
 * Reference manager for parent-document storage that does no path mapping. Add, AddReference and
 * TryGet return their input unchanged, and TryGet always succeeds. The References list is only
 * held: Load replaces it with the caller's list and Clear empties it. Reset does nothing, and
 * GetRelativePath returns an empty string.
 */
using System.Collections.Generic;

namespace Sytazo.Storage
{
    public class LocalReferenceManager : IReferenceManager
    {
        public IList<ReferenceInfo> References { get; private set; }

        public LocalReferenceManager()
        {
            References = new List<ReferenceInfo>();
        }

        /// <summary>
        /// 添加父文档存储内容文件的绝对路径，父文档存储直接返回绝对路径
        /// </summary>
        /// <param name="absolutePath">绝对路径</param>
        /// <returns>绝对路径</returns>
        public string Add(string absolutePath)
        {
            return absolutePath;
        }

        /// <summary>
        /// 添加父文档文件的存储ID，父文档存储直接返回存储ID
        /// </summary>
        /// <param name="referenceId">存储ID</param>
        /// <returns>存储ID</returns>
        public string AddReference(string referenceId)
        {
            return referenceId;
        }

        /// <summary>
        /// 获取父文档中存储文件的绝对路径，父文档存储直接返回存储ID
        /// </summary>
        /// <param name="referenceId">存储ID</param>
        /// <param name="absolutePath">绝对路径</param>
        /// <returns>绝对路径</returns>
        public bool TryGet(string referenceId, out string absolutePath)
        {
            // Since this always returns true, UriNodeParser resolves any unrecognized string to
            // itself, so "a/b.png" gives FileUri("a/b.png").
            absolutePath = referenceId;
            return true;
        }

        public void Clear()
        {
            References.Clear();
        }

        public void Reset()
        {
        }

        public void Load(IList<ReferenceInfo> references)
        {
            // The caller's list object itself is kept, so a later Clear empties that same list.
            References = references;
        }

        public string GetRelativePath(string referenceId)
        {
            return "";
        }

        public string FilePath => "Reference";

        public string TargetPath => "Resources";
    }
}
