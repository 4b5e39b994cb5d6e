using System.Collections.Generic;

namespace Sytazo.Storage;

/// <summary>
/// Converts storable nodes into save infos, using the reference manager, converter manager and
/// logger set on it.
/// </summary>
public interface ISaveInfoConverter
{
    /// <summary>
    /// 从一个<see cref="StorableNode"/>转换转成到一个<see cref="SaveInfo"/>
    /// </summary>
    /// <param name="node">待转换的节点</param>
    /// <returns>转换后的结果</returns>
    SaveInfo Convert(StorableNode node);

    /// <summary>
    /// 将<see cref="StorableNode"/>转换到一个或多个<see cref="SaveInfo"/>
    /// </summary>
    /// <param name="node">要转换的节点</param>
    /// <returns></returns>
    List<SaveInfo> ConvertToSaveInfos(StorableNode node);

    /// <summary>
    /// 设置引用管理器
    /// </summary>
    /// <param name="referenceManager"></param>
    void SetReferenceManager(IReferenceManager referenceManager);

    /// <summary>
    /// 设置总体储存转换管理器
    /// </summary>
    /// <param name="saveInfoConverterManager"></param>
    void SetSaveInfoManager(SaveInfoConverterManager saveInfoConverterManager);

    /// <summary>
    /// Warnings and errors during conversion go to this logger.
    /// </summary>
    void SetLogger(IStorageLogger logger);
}
