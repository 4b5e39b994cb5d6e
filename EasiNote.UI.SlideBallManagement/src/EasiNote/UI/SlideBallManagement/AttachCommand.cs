/*
 * Wraps a parameterless action as an ICommand that always reports it can run and calls the action
 * on Execute, ignoring the parameter.
 */
using System;
using System.Windows.Input;

namespace EasiNote.UI.SlideBallManagement
{
    /// <summary>
    /// 把组成员绑定到 ballItem.Command 上 辅助类
    /// 附加功能
    /// </summary>
    internal class AttachCommand : ICommand
    {
        Action _action
        {
            get; set;
        }

        public AttachCommand(ICommand originCommand, Action action)
        {
            _action = action;
        }

        public void Execute(object parameter)
        {
            // A null action passed to the constructor throws here.
            _action();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
