/*
 * Plain holder pairing a file operation's ChangeType with the names of the files it touched.
 */
using Sytazo.DordaVan.Explorer;

namespace Sytazo.DordaVan.Controls.Explorer;

/// <summary>
/// 一次文件操作的记录：操作类型和涉及的文件。
/// </summary>
public class OperationRecord
{
    public ChangeType ChangeType { get; set; }

    public string[] FileNames { get; set; }
}
