/*
 * Importance of a node, ranked from None (0) up to Visible (4).
 */
namespace Sytazo.Storage.AdvancedSaveInfos
{
    /// <summary>
    /// 节点重要级别
    /// </summary>
    public enum NodeImportanceLevel
    {
        None = 0,
        Advise = 1,
        Important = 2,
        Strict = 3,
        Visible = 4,
    }
}
