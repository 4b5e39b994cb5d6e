/*
 * Stores ComplexType values inside an extra wrapper node. The outer node carries the member name,
 * and its first child carries the concrete type's name and content. In both directions the current
 * reference manager is attached before the value parses or deparses itself.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class ComplexNodeParser : StorableNodeParserBase<ComplexType>
  {
    private readonly Func<IReferenceManager> _getReferenceManager;

    public ComplexNodeParser(Func<IReferenceManager> getReferenceManager)
    {
      _getReferenceManager = getReferenceManager;
    }

    protected override ComplexType DoParse(StorableNode node, Type type, PropertyInfo property)
    {
      // The concrete type is chosen by the first child's name, and only that child is parsed.
      var firstNode = node.FirstNode;
      var name = firstNode.Name;
      if (!TypeFactory.TryCreate(type, name, out ComplexType complexType))
        throw new UnknownStorageNodeException(type, name, node);

      // This is set before Parse so the value can resolve references while it reads.
      complexType.SetReferenceManager(_getReferenceManager.Invoke());
      complexType.Parse(firstNode);
      return complexType;
    }

    protected override void DoDeparse(string name, ComplexType value, StorableNode node, PropertyInfo property)
    {
      value.SetReferenceManager(_getReferenceManager.Invoke());
      var typeStorableNode = value.Deparse();
      typeStorableNode.IsStorableType = true;
      var storableNode = new StorableNode
      {
        Name = name,
        IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported()
      };
      storableNode.AddChild(typeStorableNode);

      node.AddChild(storableNode);
    }
  }
}
