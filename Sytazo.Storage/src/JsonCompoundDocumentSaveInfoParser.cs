/*
 * Converts between JSON (as text or as JObject) and StorableNode trees. IsWrapArrayChild chooses
 * between two layouts for arrays. In the wrapped layout, the default, each array element is an
 * object with a single property named after the child node. In the unwrapped layout, object
 * elements carry their node name in a "__type__" property, and scalar elements become nodes named
 * "Item". ParseValue and DeparseValue stream through JsonTextReader and JsonTextWriter. ToJObject
 * and FromJObject go through the base DeparseNode and ParseNode plus the JObject helpers; they log
 * failures and return an empty JObject or null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Sytazo.Storage
{
    /// <summary>
    /// 实现了将 JSON 格式规则的字符串内容转化为 StorableProperty 的功能
    /// </summary>
    public class JsonCompoundDocumentSaveInfoParser : CompoundDocumentSaveInfoParser
    {
        /// <summary>
        /// 数组子项是否包装为以节点名称为键的对象
        /// </summary>
        public bool IsWrapArrayChild { get; set; } = true;

        /// <summary>
        /// A reserved key. In the unwrapped layout, any property with this name inside an array
        /// element object is taken as the element's node name, not as data.
        /// </summary>
        private const string TypePropertyName = "__type__";

        public JsonCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager) : base(saveInfoManager)
        {
        }

        public JsonCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager) : base(
            saveInfoManager, referenceManager)
        {
        }

        public JsonCompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager, IStorageLogger logger) : base(
            saveInfoManager, referenceManager, logger)
        {
        }

        public override StorableNode ParseValue(string value)
        {
            // The do-while reads TokenType before the first Read, when it is still None, so the
            // first pass matches no case.
            JsonTextReader jsonTextReader = new JsonTextReader(new StringReader(value));
            // The stack holds property nodes plus StartObjectStorableNode markers; each marker
            // delimits the properties of one JSON object.
            Stack<StorableNode> stack = new Stack<StorableNode>();
            StorableNode currentNode = null;
            do
            {
                var tokenType = jsonTextReader.TokenType;

                switch (tokenType)
                {
                    // Each property name creates a node that becomes currentNode; the next scalar
                    // value is stored on it.
                    case JsonToken.PropertyName:
                        currentNode = new StorableNode(Convert2String(jsonTextReader.Value));
                        stack.Push(currentNode);
                        break;

                    case JsonToken.Date:
                    case JsonToken.Boolean:
                    case JsonToken.Float:
                    case JsonToken.Integer:
                    case JsonToken.String:
                        // A scalar that appears before any property name has no node to go into
                        // and is dropped.
                        if (currentNode != null)
                        {
                            if (currentNode.IsArray && !IsWrapArrayChild)
                            {
                                var child = new StorableNode("Item");
                                child.Value = Convert2String(jsonTextReader.Value);
                                currentNode.AddChild(child);
                            }
                            else
                            {
                                currentNode.Value = Convert2String(jsonTextReader.Value);
                            }
                        }
                        break;

                    case JsonToken.StartObject:
                        stack.Push(new StartObjectStorableNode());
                        break;

                    // Pops back to the nearest marker, rebuilding the object's properties in their
                    // original order. Example {"A":{"B":"1"}}: the inner end yields [B] and
                    // attaches B to A; the outer end yields [A], empties the stack, and returns A.
                    case JsonToken.EndObject:
                        List<StorableNode> children = new List<StorableNode>();
                        StorableNode child0;
                        while (!((child0 = stack.Pop()) is StartObjectStorableNode))
                        {
                            children.Insert(0, child0);
                        }
                        // Only the outermost object empties the stack. Its first property becomes
                        // the root, and any other top-level properties are discarded.
                        if (stack.Count == 0)
                        {
                            return children.First();
                        }
                        var typeProperty = children.FirstOrDefault(c => c.Name == TypePropertyName);
                        // An unwrapped array element with a "__type__" property becomes one node
                        // named by that value, holding the element's other properties. It is
                        // attached to the array's property node below it on the stack.
                        if (!IsWrapArrayChild && typeProperty != null)
                        {
                            var newNode = new StorableNode(Convert2String(typeProperty.Value));
                            foreach (var item in children)
                            {
                                if (item != typeProperty)
                                {
                                    newNode.AddChild(item);
                                }
                            }
                            stack.Peek()?.AddChild(newNode);
                        }
                        else
                        {
                            // In the wrapped layout the properties are attached directly to the
                            // enclosing node, so each element's single property node becomes a
                            // direct child of the array node.
                            foreach (var item in children)
                            {
                                stack.Peek()?.AddChild(item);
                            }
                        }

                        break;

                    // Arrays only set the flag. There is no EndArray case, because elements are
                    // attached when each object ends or each scalar is read.
                    case JsonToken.StartArray:
                        if (currentNode != null)
                        {
                            currentNode.IsArray = true;
                        }
                        break;
                }
            } while (jsonTextReader.Read());

            // Reached when the input never closes an outermost object, for example an empty string
            // or a bare scalar or array.
            return null;
        }

        private static string Convert2String(object value)
        {
            // Invariant culture makes the output independent of the thread culture, so 1.5 becomes
            // "1.5" and not "1,5".
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override string DeparseValue(StorableNode node)
        {
            // An empty node yields an empty string, not "{}".
            if (node.IsEmpty)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();

            JsonTextWriter writer = new JsonTextWriter(new StringWriter(stringBuilder));
            // The outer object's single property is the root node's name, which is the shape
            // ParseValue expects to read back.
            writer.WriteStartObject();
            RecursiveParseNode(writer, node, true);
            writer.WriteEndObject();
            return stringBuilder.ToString();
        }

        /// <summary>
        /// When writeSelf is false, no property name is written; this is how elements of unwrapped
        /// arrays are emitted. A non-null Value is written as a scalar and the node's children are
        /// not written.
        /// </summary>
        private void RecursiveParseNode(JsonWriter jsonWriter, StorableNode node, bool writeSelf)
        {
            if (writeSelf)
            {
                jsonWriter.WritePropertyName(node.Name);
            }

            if (node.Value == null)
            {
                if (node.IsArray)
                {
                    jsonWriter.WriteStartArray();
                }
                else
                {
                    jsonWriter.WriteStartObject();
                }

                foreach (var item in node.Children!)
                {
                    // In the wrapped layout each child is enclosed in its own object, giving
                    // {"Name": ...} per element.
                    if (node.IsArray && IsWrapArrayChild)
                    {
                        jsonWriter.WriteStartObject();
                    }

                    var isChildWriteSelf = !node.IsArray || IsWrapArrayChild;
                    RecursiveParseNode(jsonWriter, item, isChildWriteSelf);

                    if (node.IsArray && IsWrapArrayChild)
                    {
                        jsonWriter.WriteEndObject();
                    }
                }

                // An object element of an unwrapped array gets "__type__" written after its
                // children, so ParseValue can restore its name. Scalar elements are written
                // without a name and come back as "Item" nodes.
                if (!node.IsArray && !IsWrapArrayChild && !writeSelf)
                {
                    jsonWriter.WritePropertyName(TypePropertyName);
                    jsonWriter.WriteValue(node.Name);
                }

                if (node.IsArray)
                {
                    jsonWriter.WriteEndArray();
                }
                else
                {
                    jsonWriter.WriteEndObject();
                }

                return;
            }

            jsonWriter.WriteValue(node.Value);
        }

        /// <summary>
        /// 将 ISaveInfo 转化为 Newtonsoft.Json.Linq.JObject
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <returns></returns>
        public JObject ToJObject<T>(T saveInfo) where T : SaveInfo
        {
            // Any exception is logged as UnknowStorageException, and an empty JObject is returned,
            // so callers cannot tell a failure apart from empty content.
            try
            {
                var node = DeparseNode(saveInfo);
                return NodeToJObject(node);
            }
            catch (Exception ex)
            {
                Logger.Error(new UnknowStorageException(ex.Message, ex));
                return new JObject();
            }
        }

        /// <summary>
        /// 将 Newtonsoft.Json.Linq.JObject 转化为 ISaveInfo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SaveInfo FromJObject(JObject obj)
        {
            try
            {
                var node = NodeFromJObject(obj);
                return ParseNode(node);
            }
            catch (Exception ex)
            {
                // The failing JSON text is attached to the logged exception before null is
                // returned.
                Logger.Error(new BadStorageFileException() { Content = obj.ToString(), Info = ex.Message });
                return null;
            }
        }

        private JObject NodeToJObject(StorableNode node)
        {
            JObject obj = new JObject();
            // Passing false makes the root a normal property, giving {"RootName": {...}}.
            RecursiveParseNode(obj, node, false);
            return obj;
        }

        /// <summary>
        /// The JObject counterpart of the writer above. isArrayChild marks a node that is being
        /// written as an array element.
        /// </summary>
        private void RecursiveParseNode(JObject obj, StorableNode node, bool isArrayChild = false)
        {
            JToken childNode;
            if (node.Value == null)
            {
                if (node.IsArray)
                {
                    JArray arr1 = new JArray();
                    if (node.HasChild)
                    {
                        foreach (var item in node.Children!)
                        {
                            // In the unwrapped layout, children named "Item" become bare array
                            // values; all other children become element objects.
                            if (!this.IsWrapArrayChild && item.Name == "Item")
                            {
                                arr1.Add(JToken.FromObject(item.Value!));
                            }
                            else
                            {
                                JObject child = new JObject();
                                RecursiveParseNode(child, item, true);
                                arr1.Add(child);
                            }
                        }
                    }

                    childNode = arr1;
                }
                else if (!this.IsWrapArrayChild & isArrayChild)
                {
                    foreach (var item in node.Children!)
                    {
                        RecursiveParseNode(obj, item, false);
                    }

                    obj[TypePropertyName] = node.Name;
                    return;
                }
                else
                {
                    JObject child = new JObject();
                    foreach (var item in node.Children!)
                    {
                        RecursiveParseNode(child, item, false);
                    }

                    childNode = child;
                }
            }
            else
            {
                childNode = JToken.FromObject(node.Value);
            }

            // The JObject indexer replaces any existing property, so siblings that share a name
            // keep only the last one written.
            obj[node.Name] = childNode;
        }

        public StorableNode NodeFromJObject(JObject obj)
        {
            // Single requires exactly one top-level property, whose name becomes the root;
            // otherwise it throws, and FromJObject catches and logs that.
            var property = obj.Properties().Single();
            var nodeName = property.Name;
            var node = new StorableNode(nodeName);
            FillNodeFromJObject(node, property.Value as JObject);
            return node;
        }

        /// <summary>
        /// Without inArray, the object's properties become children. For array elements, the node
        /// name comes from "__type__" in the unwrapped layout, or from the element's single
        /// property in the wrapped layout.
        /// </summary>
        private void FillNodeFromJObject(StorableNode node, JObject obj, bool inArray = false)
        {
            IEnumerable<JProperty> properties;
            if (!inArray)
            {
                properties = obj.Properties();
            }
            else if (!IsWrapArrayChild)
            {
                node.Name = obj.Property(TypePropertyName).Value.ToString();
                properties = obj.Properties().Where(p => p.Name != TypePropertyName);
            }
            else
            {
                // A wrapped element whose single property holds a scalar becomes a value node and
                // has no children.
                var p = obj.Properties().Single();
                node.Name = p.Name;
                if (p.Value is JObject o)
                {
                    properties = o.Properties();
                }
                else
                {
                    node.Value = p.Value.ToString();
                    return;
                }
            }

            foreach (var prop in properties)
            {
                var child = new StorableNode(prop.Name);
                if (prop.Value is JObject obj1)
                {
                    // An empty object such as {"A":{}} gives a child with neither a value nor
                    // children.
                    if (obj1.Properties().Any())
                    {
                        FillNodeFromJObject(child, obj1);
                    }
                }
                else if (prop.Value is JArray arr)
                {
                    child.IsArray = true;
                    foreach (var c in NodesFromJArray(arr))
                    {
                        child.AddChild(c);
                    }
                }
                else
                {
                    child.Value = prop.Value.ToString();
                }

                node!.AddChild(child);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so nodes are created only as the foreach in FillNodeFromJObject
        /// enumerates it.
        /// </summary>
        public IEnumerable<StorableNode> NodesFromJArray(JArray array)
        {
            if (this.IsWrapArrayChild)
            {
                foreach (var item in array.Children())
                {
                    var node = new StorableNode();
                    FillNodeFromJObject(node, item as JObject, true);
                    yield return node;
                }
            }
            else
            {
                foreach (var item in array.Children())
                {
                    StorableNode node;
                    if (item is JObject jo)
                    {
                        node = new StorableNode();
                        FillNodeFromJObject(node, jo, true);
                    }
                    else
                    {
                        // Scalar elements become "Item" nodes, which matches the "Item" check in
                        // the JObject writer.
                        node = new StorableNode("Item");
                        node.Value = item.ToString();
                    }

                    yield return node;
                }
            }
        }

        /// <summary>
        /// A marker that lives only on ParseValue's stack; the type check on pop recognizes it, so
        /// it is never added to the result tree.
        /// </summary>
        private sealed class StartObjectStorableNode : StorableNode
        {
        }
    }
}
