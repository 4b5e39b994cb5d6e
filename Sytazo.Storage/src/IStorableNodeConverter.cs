using Sytazo.Storage.Standard;

namespace Sytazo.Storage;

internal interface IStorableNodeConverter
{
    /// <summary>
    /// 从字符串解析为节点，主要用于元素中的属性解析
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    StorableNode ParseValue(string value);

    /// <summary>
    /// 将节点转为字符串
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    string DeparseValue(StorableNode node);


    /// <summary>
    /// 根据节点解析储存信息
    /// </summary>
    /// <param name="currentNode"></param>
    /// <returns></returns>
    SaveInfo ParseNode(StorableNode currentNode);

    /// <summary>
    /// 根据节点解析储存信息
    /// </summary>
    /// <param name="currentNode"></param>
    /// <param name="givenPropertyType"></param>
    /// <returns></returns>
    SaveInfo ParseNode(StorableNode currentNode, Type givenPropertyType);

    /// <summary>
    /// 根据储存信息解析节点
    /// </summary>
    /// <param name="saveInfo"></param>
    /// <returns></returns>
    StorableNode DeparseNode(SaveInfo saveInfo);
}
