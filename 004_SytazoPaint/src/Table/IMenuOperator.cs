/*
 * Internal contract with one method for setting up a context menu.
 */
namespace Sytazo.Paint.Table
{
    internal interface IMenuOperator
    {
        void SetContextMenu();
    }
}
