/*
 * Abstract base for storage models that carries the storage info contract attribute.
 */
namespace Sytazo.Storage
{
    /// <summary>
    /// 可以存储结点的基类
    /// </summary>
    [StorageInfoContract]
    public abstract class StorageModel
    {
        protected StorageModel()
        {
        }
    }

}
