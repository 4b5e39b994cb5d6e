/*
 * Keeps one metadata entry per contract name in a dictionary. Adding an entry whose name already
 * exists replaces the earlier one rather than throwing. Entries can be added singly or as a list,
 * looked up by name, listed as a copied list, and cleared with Reset.
 */
using Sytazo.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Storage
{
    /// <summary>
    /// 元数据管理
    /// </summary>
    internal class SaveInfoMetadataManager
    {
        public void Add(MetadataSaveInfo metadata)
        {
            // Indexer assignment means the last entry with a given name wins; a null Name throws
            // ArgumentNullException.
            _metadataDictionary[metadata.Name] = metadata;
        }

        /// <summary>
        /// 获取元数据信息
        /// </summary>
        /// <returns></returns>
        public List<MetadataSaveInfo> GetSaveInfoMetadata()
        {
            // ToList copies the values, so changing the returned list doesn't change the manager.
            return _metadataDictionary.Values.ToList();
        }

        public void AddRange(IList<MetadataSaveInfo> metadata)
        {
            metadata.ForEach(Add);
        }

        public void Reset()
        {
            _metadataDictionary.Clear();
        }

        private readonly Dictionary<string, MetadataSaveInfo> _metadataDictionary = new Dictionary<string, MetadataSaveInfo>();

        /// <summary>
        /// 尝试获取元数据信息
        /// </summary>
        /// <param name="name">元数据合约名称</param>
        /// <param name="saveInfo">元数据合约</param>
        /// <returns>获取是否成功</returns>
        public bool TryGetMetadataSaveInfo(string name, [MaybeNullWhen(false)]out MetadataSaveInfo saveInfo)
        {
            return _metadataDictionary.TryGetValue(name, out saveInfo);
        }
    }
}
