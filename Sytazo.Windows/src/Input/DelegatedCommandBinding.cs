/*
 * A command binding whose Executed and CanExecute handling is passed on to another ICommand, along
 * with the routed parameter.
 */
using System.Windows.Input;

namespace Sytazo.Windows;

/// <summary>
/// 把一个路由命令（及其快捷键）交给另一个命令执行的命令绑定。
/// </summary>
public class DelegatedCommandBinding : CommandBinding
{
    public DelegatedCommandBinding(ICommand command, ICommand delegatedCommand) : base(command)
    {
        DelegatedCommand = delegatedCommand;
        Executed += (_, e) => DelegatedCommand.Execute(e.Parameter);
        // The delegated answer is copied as it is, so the routed command is enabled exactly when
        // the delegated command is.
        CanExecute += (_, e) => e.CanExecute = DelegatedCommand.CanExecute(e.Parameter);
    }

    /// <summary>
    /// 获取实际执行的命令。
    /// </summary>
    public ICommand DelegatedCommand { get; }
}
