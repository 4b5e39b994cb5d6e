/*
 * Maps ArrayType values to array-flagged storage nodes and back. The concrete ArrayType is created
 * from the requested type, and the value itself reads or produces the node content.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class ArrayNodeParser : StorableNodeParserBase<ArrayType>
  {
    protected override ArrayType DoParse(StorableNode node, Type type, PropertyInfo property)
    {
      // A node without children yields null, not an empty array instance.
      if (!node.HasChild)
      {
        return null;
      }

      var arrayType = (ArrayType) Activator.CreateInstance(type);
      arrayType.Parse(node);
      return arrayType;
    }

    protected override void DoDeparse(string name, ArrayType value, StorableNode node, PropertyInfo property)
    {
      var storableNode = value.Deparse();
      storableNode.Name = name;
      storableNode.IsArray = true;
      // Delta support is true when no property describes the member.
      storableNode.IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported();
      node.AddChild(storableNode);
    }
  }
}
