/*
 * Converts between XML text and StorableNode trees. Element local names become node names,
 * text-only elements become values, and child elements become children; attributes are not read.
 * When writing, an XElement tree is built and then written with indentation and entitized
 * newlines. On a surrogate-related ArgumentException, the offending values are blanked and the
 * write is retried once. When reading, text values of 64 or more characters are interned through
 * CurrentStringPool.
 */
using Sytazo.Storage.Log;
using Sytazo.Storage.Optimizations;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Sytazo.Storage
{
    /// <summary>
    /// 实现了将 XML 格式规则的字符串内容转化为 StorableProperty 的功能
    /// </summary>
    public class XmlCompoundDocumentSaveInfoParser : CompoundDocumentSaveInfoParser
    {
        /// <summary>
        /// When null, DeparseValue falls back to its own default settings.
        /// </summary>
        internal XmlWriterSettings XmlWriterSettings { get; set; }

        /// <summary>
        /// 保存型的值对象池，主要用于去重相同的较长字符串内容
        /// </summary>
        internal DocumentSaveInfoStringPool CurrentStringPool { get; set; }

        public XmlCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager) : base(saveInfoManager)
        {
        }

        public XmlCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager) : base(
            saveInfoManager, referenceManager)
        {
        }

        public XmlCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager, IStorageLogger logger) : base(
            saveInfoManager, referenceManager, logger)
        {
        }

        public override StorableNode ParseValue(string value)
        {
            // PreserveWhitespace keeps indentation as text nodes, so an element with child
            // elements is never taken as text-only.
            XDocument doc = XDocument.Parse(value, LoadOptions.PreserveWhitespace);
            return RecursiveParseNode(doc.Root);
        }

        public override string DeparseValue(StorableNode node)
        {
            return DeparseValue(node, true);
        }

        /// <summary>
        /// checkSurrogateException is true only on the first attempt; the retry passes false, so a
        /// second failure is rethrown rather than retried again.
        /// </summary>
        private string DeparseValue(StorableNode node, bool checkSurrogateException)
        {
            XElement element = RecursiveParseNode(node);

            // With the default settings, OmitXmlDeclaration keeps this declaration out of the
            // written text.
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                element
            );

            using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (var xmlTextWriter = XmlWriter.Create(
                           stringWriter,
                           XmlWriterSettings ?? new XmlWriterSettings()
                           {
                               OmitXmlDeclaration = true,
                               Indent = true,
                               NewLineHandling = NewLineHandling.Entitize,
                               Encoding = Encoding.UTF8
                           }))
                {
                    try
                    {
                        doc.WriteTo(xmlTextWriter);
                    }
                    catch (ArgumentException e)
                    {
                        // Any other ArgumentException, or a surrogate error on the retry, is
                        // rethrown.
                        if (XmlSurrogateEncodeFixHelper.IsSurrogateException(e) && checkSurrogateException)
                        {
                            StorageStaticLoggerFactory.Logger?.Warning("保存写入 XML 出现错误", e);
                            // The helper blanks values in the given tree itself and returns that
                            // same tree, so the caller's node is changed too.
                            var fixNode = XmlSurrogateEncodeFixHelper.RemoveSurrogateErrorChar(node);
                            // 修复后再尝试转化一次
                            return DeparseValue(fixNode, false);
                        }

                        throw;
                    }
                }

                return stringWriter.ToString();
            }
        }

        private StorableNode RecursiveParseNode(
            XElement currentElement
        )
        {
            StorableNode currentNode = new StorableNode(currentElement.Name.LocalName);
            try
            {
                // Examples: <a>x</a> gives "x", <a/> gives "" because All is true for no nodes,
                // and <a><b/></a> gives null.
                currentNode.Value = currentElement.Nodes().All(x => x is XText)
                    ? InternString(currentElement.Value)
                    : null;
            }
            catch (OutOfMemoryException ex)
            {
                StorageStaticLoggerFactory.Logger?.Error(
                    $"[RecursiveParseNode] {currentElement.Name.LocalName}; " +
                    $"HasChildren:{currentElement.HasElements}",
                    ex);
            }

            string InternString(string value)
            {
                string str;

                // Strings under 64 characters are not pooled. For longer ones, a missing pool or a
                // null result from Intern falls back to the original string.
                if (value.Length < 64)
                {
                    str = value;
                }
                else
                {
                    str = CurrentStringPool?.Intern(value);

                    if (str == null)
                    {
                        return value;
                    }
                }

                return str;
            }

            if (currentElement.HasElements)
            {
                foreach (XElement element in currentElement.Elements())
                {
                    currentNode.AddChild(RecursiveParseNode(element));
                }
            }

            return currentNode;
        }

        /// <summary>
        /// A node with children writes only its children and ignores its own value; a leaf node
        /// writes StringValue as its text.
        /// </summary>
        protected static XElement RecursiveParseNode(StorableNode currentNode)
        {
            try
            {
                XElement currentElement = new XElement(currentNode.Name);

                if (currentNode.HasChild)
                {
                    foreach (StorableNode childNode in currentNode.Children)
                    {
                        currentElement.Add(RecursiveParseNode(childNode));
                    }
                }
                else
                {
                    currentElement.Value = currentNode.StringValue;
                }

                return currentElement;
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(currentNode.Name))
                {
                    throw new StorageNodeException("节点名称为空，请检查 SaveInfoContract 或 SaveInfoMember 标记。", ex);
                }
                else
                {
                    throw new StorageNodeException(
                        $"{currentNode.Name} 节点解析错误，{ex.Message}",
                        ex);
                }
            }
        }
    }
}
