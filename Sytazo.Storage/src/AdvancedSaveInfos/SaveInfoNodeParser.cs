/*
 * Converts SaveInfo members to and from storable nodes by handing the real work to the parse and
 * deparse functions given to the constructor. A member marked with ComplexSaveInfoAttribute is
 * stored as a wrapper node named after the member around the SaveInfo node. For any other member,
 * the SaveInfo node itself is the stored node: it is renamed to the member on write and renamed
 * back to the contract name on read.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class SaveInfoNodeParser : NodeParserBase<SaveInfo>
  {
    private readonly Func<StorableNode, SaveInfo> _parseFunc;
    private readonly Func<SaveInfo, StorableNode> _deparseFunc;

    public SaveInfoNodeParser(Func<StorableNode, SaveInfo> parseFunc, Func<SaveInfo, StorableNode> deparseFunc)
    {
      _parseFunc = parseFunc;
      _deparseFunc = deparseFunc;
    }

    /// <summary>
    /// Property must not be null here, because IsDefined is called on it directly.
    /// </summary>
    protected override SaveInfo DoParse(StorableNode node, Type type, PropertyInfo property)
    {
      // 复合对象节点解析
      if (property.IsDefined(typeof(ComplexSaveInfoAttribute)))
      {
        return node.FirstNode != null
          ? _parseFunc.Invoke(node.FirstNode)
          : throw new StorageNoteFormatException(type, node.StringValue);
      }

      // A non-complex SaveInfo type must carry a SaveInfoContractAttribute, whose Name is the node
      // name the parse function is handed.
      var attribute = type.GetCustomAttribute<SaveInfoContractAttribute>();
      if (attribute == null)
        throw new StorageNodeFormatException(type, node.StringValue);

      // ReSharper disable once PossibleNullReferenceException
      node.InternalKey = node.Name;
      // The node is changed in place: the member name is kept in InternalKey and ConsistentName
      // before Name becomes the contract name. For example, a node named Settings whose type's
      // contract is Config reaches the parse function named Config.
      node.ConsistentName = node.Name;
      node.Name = attribute.Name;
      return _parseFunc.Invoke(node);
    }

    protected override void DoDeparse(string name, SaveInfo value, StorableNode node, PropertyInfo property)
    {
      var complexNode = _deparseFunc.Invoke(value);
      // A complex member keeps its wrapper node named after the member; otherwise the SaveInfo
      // node itself is renamed.
      if (property.IsDefined(typeof(ComplexSaveInfoAttribute)))
      {
        var storableNode = new StorableNode {Name = name};
        storableNode.AddChild(complexNode);
        storableNode.IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported();
        node.AddChild(storableNode);
        return;
      }

      // Renaming to the member name is what DoParse later undoes by swapping in the contract name.
      complexNode.Name = name;
      complexNode.IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported();
      node.AddChild(complexNode);
    }
  }
}
