/*
 * Reads and writes enum members as one storable node. Parsing builds an EnumType for the requested
 * type through TypeFactory and lets it read the node; deparsing writes a child named after the
 * member holding the enum's deparsed value.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class EnumNodeParser : StorableNodeParserBase<EnumType>
  {
    protected override EnumType DoParse(StorableNode node, Type type, PropertyInfo property)
    {
      // An unregistered enum type throws instead of returning null.
      if (!TypeFactory.TryCreate(type, out EnumType enumType))
        throw new UnknownStorageNodeException(type,node);
      enumType.Parse(node);
      return enumType;
    }

    protected override void DoDeparse(string name, EnumType value, StorableNode node, PropertyInfo property)
    {
      // Only the Value of the deparsed node is kept; its children and name are dropped.
      var formatValue = value.Deparse();
      node.AddChild(new StorableNode(name)
      {
        Value = formatValue.Value,
        IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported()
      });
    }
  }
}
