/*
 * Internal naming and placement data for a node: an internal key that falls back to Name, a key
 * name, a delta-save flag, a consistent name, and relative and absolute paths.
 */
namespace Sytazo.Storage
{
    public partial class StorableNode
    {
        /// <summary>
        /// 节点的内部名称
        /// </summary>
        private string? _internalKey;

        /// <summary>
        /// 节点的内部名称，如未设置，则使用<see cref="StorableNode.Name"/>
        /// </summary>
        internal string InternalKey
        {
            // Setting null restores the fallback to Name, while an empty string overrides Name
            // with a blank key.
            get { return _internalKey ?? Name; }
            set { _internalKey = value; }
        }

        internal string InternalKeyName { get; set; }

        /// <summary>
        /// 是否是Delta操作保存的子元素节点
        /// </summary>
        internal bool DeltaSaveTerminalNode { get; set; }

        internal string? ConsistentName { get; set; }

        /// <summary>
        /// 结点相对路径
        /// </summary>
        internal string? RelativePath { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        internal string? AbsolutePath { get; set; }
    }
}
