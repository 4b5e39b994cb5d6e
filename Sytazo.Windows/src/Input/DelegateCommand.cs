/*
 * An ICommand built from an action and an optional predicate. Both ignore the command parameter.
 */
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
/// 由委托实现的命令。
/// </summary>
public class DelegateCommand : ICommand
{
    private readonly Action _execute;
    private readonly Func<bool>? _canExecute;

    public DelegateCommand(Action execute, Func<bool>? canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    /// <summary>
    /// 随 WPF 的命令状态重新查询而触发。
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        // Handlers subscribe to CommandManager's static event, so CanExecute is queried again
        // whenever WPF suggests a requery.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    /// <summary>
    /// Without a predicate, the command can always execute.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => _execute();
}
