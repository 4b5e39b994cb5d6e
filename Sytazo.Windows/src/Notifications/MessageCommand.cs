using System.Runtime.InteropServices;
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 表示一个消息命令。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class MessageCommand : IMessageCommand, ICommand
    {

        /// <summary>
        /// 初始化 <see cref="MessageCommand" /> 类的新实例。
        /// </summary>
        /// <param name="result">消息结果。</param>
        public MessageCommand(MessageResult result)
        {
            this.Result = result;
        }


        /// <summary>
        /// 初始化 <see cref="MessageCommand" /> 类的新实例。
        /// </summary>
        /// <param name="result">消息结果。</param>
        /// <param name="action">执行的操作。</param>
        public MessageCommand(MessageResult result, Action action)
        {
            this.Result = result;
            // The wrapper drops the command parameter, so a parameterless action still fits the
            // Action<object> shape.
            this.Action = _ => action();
        }

        /// <summary>
        /// 初始化 <see cref="MessageCommand" /> 类的新实例。
        /// </summary>
        /// <param name="result">消息结果。</param>
        /// <param name="action">执行的操作。</param>
        public MessageCommand(MessageResult result, Action<object> action)
        {
            this.Result = result;
            // The action may be null, and Execute then does nothing.
            this.Action = action;
        }


        /// <summary>
        /// 获取或设置此命令的标签。
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 获取消息结果。
        /// </summary>
        public MessageResult Result { get; }

        /// <summary>
        /// 获取或设置此命令是否为默认命令。
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 获取或设置此命令是否为取消命令。
        /// </summary>
        public bool IsCancel { get; set; }


        /// <summary>
        /// 是/确定。
        /// </summary>
        public static readonly MessageCommand Yes = new(MessageResult.Positive);

        /// <summary>
        /// 是/确定。
        /// </summary>
        public static readonly MessageCommand Ok = new(MessageResult.Positive);

        /// <summary>
        /// 否。
        /// </summary>
        public static readonly MessageCommand No = new(MessageResult.Negative);

        /// <summary>
        /// 取消。
        /// </summary>
        public static readonly MessageCommand Cancel = new(MessageResult.Canceled);

        /// <summary>
        /// 获取执行的操作。
        /// </summary>
        public Action<object> Action { get; }

        #region IMessageCommand

        /// <summary>
        /// The interface exposes a setter, but Result is fixed at construction, so setting it
        /// through IMessageCommand always throws.
        /// </summary>
        MessageResult IMessageCommand.Result
        {
            get => Result;
            set => throw new NotSupportedException("MessageCommand 不允许更改执行结果。");
        }
        #endregion



        #region ICommand

        /// <summary>
        /// Always returns true, so bound controls stay enabled whatever the parameter is.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return true; // 总是可以执行
        }

        void ICommand.Execute(object parameter)
        {
            // The single-argument constructor leaves Action null, so commands like Yes or Cancel
            // run nothing here and only carry their Result.
            Action?.Invoke(parameter);
        }

        /// <summary>
        /// Nothing raises this except OnCanExecuteChanged, and OnCanExecuteChanged is never called.
        /// </summary>
        private event EventHandler CanExecuteChanged;

        // 显式实现
        event EventHandler ICommand.CanExecuteChanged
        {
            add => CanExecuteChanged += value;
            remove => CanExecuteChanged -= value;
        }

        // 可选方法用于引发更改通知
        private void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
