/*
 * Round-trips EncodedType values through a single string. Parsing creates the requested type and
 * decodes the node's string value into it. Deparsing stores the encoded string as a child node.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class EncodedNodeParser : StorableNodeParserBase<EncodedType>
  {
    protected override EncodedType DoParse(StorableNode node, Type type, PropertyInfo property)
    {
      if (!TypeFactory.TryCreate(type, out EncodedType encodedType))
        throw new UnknownStorageNodeException(type, node);

      // A string that the type cannot decode raises StorageNoteFormatException.
      if (!encodedType.TryDecode(node.StringValue))
        throw new StorageNoteFormatException(type, node.StringValue);

      return encodedType;
    }

    protected override void DoDeparse(string name, EncodedType value, StorableNode node, PropertyInfo property)
    {
      var encodedValue = value.Encode();
      // A null or empty encoding adds no child, so the member is absent from the output.
      if (string.IsNullOrEmpty(encodedValue))
        return;
      var storableNode = new StorableNode(name)
      {
        Value = encodedValue,
        IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported(), IsStorableType = true
      };
      node.AddChild(storableNode);
    }
  }
}
