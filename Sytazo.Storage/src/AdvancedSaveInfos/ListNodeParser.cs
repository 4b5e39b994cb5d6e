/*
 * Reads and writes generic list members as array nodes, choosing a path for each element by its
 * kind. SaveInfo elements go through the supplied save-info functions, and Uri elements go through
 * the shared UriNodeParser. Storable types and nested lists are wrapped in an ItemSaveInfo, and
 * any other element is stored as an invariant-culture string. Fallback arrays keep child nodes
 * whose save info is not registered, so those nodes are written back on deparse. The
 * three-argument constructor leaves the manager, logger, reference-manager function and typed
 * parse function null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
  internal class ListNodeParser: IStorableNodeParser
  {
    private readonly UriNodeParser _uriNodeParser;

    private readonly Func<StorableNode, SaveInfo> _saveInfoParseFunc;
    private readonly ISaveInfoManager _saveInfoManager;
    private readonly IStorageLogger _storageLogger;
    private readonly Func<IReferenceManager> _referenceManager;
    private readonly Func<StorableNode, Type, SaveInfo> _givenTypeSaveInfoParseFunc;

    private readonly Func<SaveInfo, StorableNode> _saveInfoDeparseFunc;

    public ListNodeParser(Func<StorableNode, SaveInfo> saveInfoParseFunc, Func<SaveInfo, StorableNode> saveInfoDeparseFunc, UriNodeParser uriNodeParser)
    {
      _saveInfoParseFunc = saveInfoParseFunc;
      _saveInfoDeparseFunc = saveInfoDeparseFunc;
      _uriNodeParser = uriNodeParser;
    }

    public ListNodeParser(ISaveInfoManager saveInfoManager,
      IStorageLogger storageLogger,
      Func<IReferenceManager> getReferenceManager,
      Func<StorableNode, SaveInfo> saveInfoParseFunc,
      Func<StorableNode, Type, SaveInfo> givenTypeSaveInfoParseFunc,
      Func<SaveInfo, StorableNode> saveInfoDeparseFunc,
      UriNodeParser uriNodeParser) : this(saveInfoParseFunc, saveInfoDeparseFunc, uriNodeParser)
    {
      _saveInfoManager = saveInfoManager;
      _storageLogger = storageLogger;
      _referenceManager = getReferenceManager;
      _givenTypeSaveInfoParseFunc = givenTypeSaveInfoParseFunc;
    }

    /// <summary>
    /// Any IEnumerable with at least one generic type argument is accepted. Parse treats the first
    /// generic argument as the element type.
    /// </summary>
    public bool CanParse(Type type) => typeof(IEnumerable).IsAssignableFrom(type) && type.GenericTypeArguments.Any();

    /// <summary>
    /// The deparse side is narrower: only IList values are written.
    /// </summary>
    public bool CanDeparse(object value) => value is IList;

    public object Parse(StorableNode node, Type type, PropertyInfo property)
    {
      var itemType = type.GenericTypeArguments[0];
      // The list comes from GetArrayType and exists before the child check, so an empty node gives
      // an empty list, not null.
      var array = (IList) Activator.CreateInstance(GetArrayType(type, itemType, property));
      if (!node.HasChild)
        return array;

      foreach (var child in node.Children)
      {
        if (typeof(SaveInfo).IsAssignableFrom(itemType))
        {
          // In a fallback array, a child whose name is not registered and which supports fallback
          // is kept in UnknownNode and logged. The child still goes to the parse function below,
          // and a null result is skipped.
          if (array is IFallbackArray fallbackArray)
            if (!_saveInfoManager.TryGet(child.Name, out _) && AdvancedSaveInfoHelper.IsSupportFallback(child, _saveInfoParseFunc))
            {
              fallbackArray.UnknownNode.Add(child);
              _storageLogger.Warning($"未能在列表 {type.Name} 中加载类型为 {child.Name} 的元素；加入未知节点中。");
            }

          var saveInfo = _saveInfoParseFunc.Invoke(child);
          if (saveInfo != null)
            array.Add(saveInfo);
        }
        else if (typeof(Standard.Uri).IsAssignableFrom(itemType))
        {
          var uri = _uriNodeParser.Parse(child, null, null);
          if (uri != null)
          {
            array.Add(uri);
          }
        }
        else if (typeof(IStorableType).IsAssignableFrom(itemType) || typeof(IList).IsAssignableFrom(itemType))
        {
          // The child is wrapped in a node named like ItemSaveInfo.PackageSaveInfoName. The typed
          // parse function can then read it as an ItemSaveInfo whose Item holds the parsed
          // element.
          var storableNode = new StorableNode("StorableTypeItem", new List<StorableNode>() {child});
          var saveInfo = (ItemSaveInfo)_givenTypeSaveInfoParseFunc.Invoke(storableNode, itemType);
          if (saveInfo != null) array.Add(saveInfo.Item);
        }
        else
        {
          // Plain values are converted with the invariant culture, so "1.5" becomes the double 1.5
          // whatever the local decimal separator.
          array.Add(Convert.ChangeType(child.Value, itemType, CultureInfo.InvariantCulture));
        }
      }

      return array;
    }

    public void Deparse(string name, object value, StorableNode node, PropertyInfo property)
    {
      // A value that is not an IList writes nothing.
      if (!(value is IList array))
      {
        return;
      }

      var parentStorableNode = new StorableNode()
      {
        Name = name,
        IsArray = true,
        IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported()
      };

      for (var index = 0; index < array.Count; index++)
      {
        var item = array[index];
        if (item is SaveInfo saveInfo)
        {
          var childStorableNode = _saveInfoDeparseFunc.Invoke(saveInfo);
          if (childStorableNode != null)
            parentStorableNode.AddChild(childStorableNode);
        }
        else if (item is Standard.Uri)
        {
          // Uri elements become children named "Item" under the array node.
          _uriNodeParser.Deparse("Item", item, parentStorableNode, null);
        }
        else if (item is IStorableType || item is IList)
        {
          var itemSaveInfo = new ItemSaveInfo {Item = item};
          // The ItemSaveInfo wrapper is deparsed, and only its first child, the element itself, is
          // kept. This mirrors the wrapping done during Parse.
          var storableNode = _saveInfoDeparseFunc.Invoke(itemSaveInfo)?.FirstNode;
          if (storableNode != null)
            parentStorableNode.AddChild(storableNode);
        }
        else
        {
          // Other elements are written as invariant-culture strings, which matches the
          // Convert.ChangeType call on the parse side.
          parentStorableNode.AddChild(new StorableNode("Item")
            {Value = Convert.ToString(item, CultureInfo.InvariantCulture)});
        }
      }

      // Unknown nodes are appended after all known elements, so their original position among the
      // elements is not kept. Each unknown node's references are recorded with the current
      // reference manager before it is added.
      if (value is IFallbackArray fa)
      {
        foreach (var unknownNode in fa.UnknownNode)
        {
          if (!AdvancedSaveInfoHelper.IsSupportFallback(unknownNode, _saveInfoParseFunc))
            continue;
          UnknownNodeReferenceHelper.RecordReference(_referenceManager?.Invoke(), unknownNode);
          parentStorableNode.AddChild(unknownNode);
        }
      }

      node.AddChild(parentStorableNode);
    }

    private Type GetArrayType(Type listType, Type itemType, PropertyInfo listTypeProperty)
    {
      // An IsFallbackArray attribute set to true forces FallbackArray<T>. Otherwise
      // FallbackArray<T> is used only when the declared type implements IFallbackArray, and
      // List<T> is used in every other case.
      var isFallbackArray = listTypeProperty?.GetCustomAttribute<SaveInfoMemberAttribute>()?.IsFallbackArray;
      if (isFallbackArray.HasValue && isFallbackArray.Value)
      {
        return typeof(FallbackArray<>).MakeGenericType(itemType);
      }

      if (!typeof(IFallbackArray).IsAssignableFrom(listType))
      {
        return typeof(List<>).MakeGenericType(itemType);
      }

      return typeof(FallbackArray<>).MakeGenericType(itemType);
    }
  }
}
