using System.Collections.Generic;
using System.Windows.Controls;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

/// <summary>
/// 画板右键菜单提供者
/// </summary>
public interface IBoardContextMenuProvider
{
    /// <summary>
    /// 取得菜单
    /// </summary>
    ContextMenu GetContextMenu();

    /// <summary>
    /// 取得菜单
    /// </summary>
    ContextMenu GetContextMenu(IList<Element> selectedElements);
}
