/*
 * Detects and clears values that make XmlWriter throw surrogate errors. IsSurrogateException
 * recognizes such errors by their message text. RemoveSurrogateErrorChar walks the tree
 * depth-first and tests only leaf values, by writing each into a throwaway XML document. It logs
 * any failing value with its UTF-8 bytes in hex and replaces it with an empty string in place.
 */
using Sytazo.Storage.Log;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Sytazo.Storage
{
    internal class XmlSurrogateEncodeFixHelper
    {
        public static bool IsSurrogateException(ArgumentException ex)
        {
            // The message is matched on the Chinese term or, case-insensitively, on "surrogate".
            if (ex.Message.Contains("代理项字符") ||
                ex.Message.ToLower().Contains("surrogate"))
            {
                return true;
            }

            return false;
        }


        public static StorableNode RemoveSurrogateErrorChar(StorableNode node)
        {
            // Nodes with children are not tested themselves, just as the XML writer ignores the
            // values of such nodes.
            if (node.Children != null && node.Children.Any())
            {
                foreach (var child in node.Children)
                {
                    RemoveSurrogateErrorChar(child);
                }
            }
            else if (AssertSurrogate(node.StringValue))
            {
                StorageStaticLoggerFactory.Logger?.Warning("字符代理项编码有误 " + node.StringValue + " \r\n" + string.Join("", Encoding.UTF8.GetBytes(node.StringValue).Select(b => b.ToString("X2"))));
                node.Value = "";
            }

            return node;
        }

        private static bool AssertSurrogate(string value)
        {
            // Null or whitespace-only values are never flagged.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            try
            {
                XElement currentElement = new XElement("node")
                {
                    Value = value
                };

                XDocument doc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    currentElement
                );

                using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
                {
                    // These settings match the parser's default writer settings except for
                    // Encoding, so a value fails here in the same way it failed there.
                    using (var xmlTextWriter = XmlWriter.Create(
                               stringWriter,
                               new XmlWriterSettings()
                               {
                                   OmitXmlDeclaration = true,
                                   Indent = true,
                                   NewLineHandling = NewLineHandling.Entitize
                               }))
                    {
                        doc.WriteTo(xmlTextWriter);
                        return false;
                    }
                }
            }
            catch (ArgumentException argEx) when (IsSurrogateException(argEx))
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
