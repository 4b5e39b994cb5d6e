/*
 * Internal contract for types that set up their own context menu.
 */
namespace Sytazo.Paint.Table
{
    internal interface IMenuOperator
    {
        /// <summary>
        /// 设置菜单
        /// </summary>
        void SetContextMenu();
    }
}
