/*
 * Carries the behaviour a SortController has switched to, for handlers of its Sort event.
 */
using System;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 排序事件的参数
    /// </summary>
    public class SortEventArgs : EventArgs
    {
        public SortEventArgs(SortBehaviour behaviour)
        {
            Behaviour = behaviour;
        }

        /// <summary>
        /// 排序的行为
        /// </summary>
        public SortBehaviour Behaviour { get; set; }
    }
}
