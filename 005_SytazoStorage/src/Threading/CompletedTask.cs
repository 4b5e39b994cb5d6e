namespace Sytazo.Threading;

/// <summary>
/// 已完成的任务
/// </summary>
public static class CompletedTask
{
    public static Task Value { get; } = Task.FromResult(true);
}
