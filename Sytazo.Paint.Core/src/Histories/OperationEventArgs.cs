using System;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint.Histories
{
    /// <summary>
    /// 操作撤销重做的事件数据。
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        /// <summary>
        /// 使用ctor初始化类型
        /// </summary>
        /// <param name="operation">The operation.</param>
        public OperationEventArgs([NotNull] IOperation operation)
        {
            // The operation is the one being undone or redone at the time the event is raised.
            Operation = operation;
        }

        /// <summary>
        /// 获取触发事件的操作。
        /// </summary>
        /// <value>The operation.</value>
        public IOperation Operation { get; private set; }
    }

}
