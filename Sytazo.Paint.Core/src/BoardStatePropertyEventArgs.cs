/*
 * Carries the name of a changed board property together with a fresh BoardState created for every
 * instance.
 */
using System;
namespace Sytazo.Paint
{
    /// <summary>
    /// 电子桌的状态变化事件参数（例如：虚拟键盘显示状态、弹出菜单、手写笔开关状态）
    /// </summary>
    public class BoardStatePropertyEventArgs : EventArgs
    {
        public BoardStatePropertyEventArgs()
        {
            State = new BoardState();
        }

        public string PropertyName;
        public BoardState State;
    }
}
