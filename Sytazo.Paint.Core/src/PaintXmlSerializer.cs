/*
 * Extends the XML save-info serializer in two ways. Resource entries are written as short numbered
 * file names and read back as full paths under ResourcePath, and exclude-tagged keys are filtered
 * out. Both directions record each stored name and its full path in ResourcePathList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint
{
    public class PaintXmlSerializer : XmlSaveInfoSerializer
    {
        public string ResourcePath { get; set; }

        public IRelationshipSerializer RelationshipSerializer { get; set; }

        public Dictionary<string, string> ResourcePathList { get; private set; }

        public PaintXmlSerializer() : this(null) { }

        public PaintXmlSerializer(string resourcePath)
        {
            ResourcePath = resourcePath;
            ResourcePathList = new Dictionary<string, string>();
        }

        protected override XElement OnSerializeData(KeyValuePair<string, string> pair, int index)
        {
            // Only resource keys with a non-empty value are rewritten. Everything else goes to the
            // base serializer.
            if (!pair.Key.IsResourceKey() || String.IsNullOrEmpty(pair.Value))
            {
                return base.OnSerializeData(pair, index);
            }
            return SerializeResource(pair, index);
        }

        private XElement SerializeResource(KeyValuePair<string, string> pair, int index)
        {
            return OnSerializeResource(pair, index);
        }

        /// <summary>
        /// Names count up from the number of entries already in ResourcePathList and keep the
        /// source extension. For example, the first "C:\media\clip.mp4" is written as "0.mp4", and
        /// a following PNG as "1.png".
        /// </summary>
        protected virtual XElement OnSerializeResource(KeyValuePair<string, string> pair, int index)
        {
            //记录资源文件的路径信息，以便在保存前拷贝对应的媒体文件至同一个目录下。
            var path = ResourcePathList.Count.ToString() + Path.GetExtension(pair.Value);
            ResourcePathList.Add(path, pair.Value);
            return new XElement(pair.Key, path);
        }

        protected override KeyValuePair<string, string> OnDeserializeData(XElement element, int index, string typeName)
        {
            if (!element.Name.LocalName.IsResourceKey() || String.IsNullOrEmpty(element.Value))
            {
                return base.OnDeserializeData(element, index, typeName);
            }
            return DeserializeResource(element, index);
        }

        private KeyValuePair<string, string> DeserializeResource(XElement element, int index)
        {
            return OnDeserializeResource(element, index);
        }

        /// <summary>
        /// The stored text is resolved against the full form of ResourcePath, which also collapses
        /// any "..". Text that climbs out of the folder therefore throws InvalidDataException.
        /// ResourcePath must be set, because Path.Combine rejects null.
        /// </summary>
        protected virtual KeyValuePair<string, string> OnDeserializeResource(XElement element, int index)
        {
            //记录资源文件的路径信息，以便在load加载前拷贝对应的媒体文件至同一个目录下。
            var folder = Path.GetFullPath(Path.Combine(ResourcePath, "."));
            var path = Path.GetFullPath(Path.Combine(ResourcePath, element.Value));
            if (!IsInFolder(folder, path))
            {
                throw new InvalidDataException("资源路径不在资源目录内：" + element.Value);
            }
            // A second resource element with the same stored text makes Add throw
            // ArgumentException.
            ResourcePathList.Add(element.Value, path);
            return new KeyValuePair<string, string>(element.Name.LocalName, path);
        }

        private static bool IsInFolder(string folder, string path)
        {
            var separator = Path.DirectorySeparatorChar.ToString();
            // The trailing separator keeps a folder "C:\res" from accepting "C:\resources\a.png".
            // The comparison ignores case.
            var root = folder.EndsWith(separator, StringComparison.Ordinal) ? folder : folder + separator;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        protected override bool OnPackageFilter(SaveInfo saveInfo)
        {
            // Only nodes whose key carries the exclude tag return false. Nodes without a key pass.
            return saveInfo.Key == null || !saveInfo.Key.IsExcludeKey();
        }

        protected override bool OnDataFilter(KeyValuePair<string, string> pair)
        {
            // Entries with a null or empty key fail, along with exclude-tagged ones.
            return !String.IsNullOrEmpty(pair.Key) && !pair.Key.IsExcludeKey();
        }
    }
}
