using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    /// <summary>
    /// Bit flags, so CreateFolder and Rename combine with |; All is a separate bit and not the
    /// union of the others.
    /// </summary>
    [System.Flags]
    public enum EditingModes
    {
        /// <summary>
        /// 无任何编辑功能。
        /// </summary>
        None = 0,
        /// <summary>
        /// 启用新建文件夹。
        /// </summary>
        CreateFolder = 1,
        /// <summary>
        /// 启用重命名。
        /// </summary>
        Rename = 2,
        /// <summary>
        /// 启用所有功能。
        /// </summary>
        All = 1 << 8,
    }
}
