using System.Runtime.CompilerServices;

namespace Sytazo.Runtime.CompilerServices
{
    /// <summary>
    /// 可被 await 的对象。
    /// </summary>
    public interface IAwaitable<out TAwaiter> where TAwaiter : IAwaiter
    {
        TAwaiter GetAwaiter();
    }

    /// <summary>
    /// 可被 await 并得到 <typeparamref name="TResult"/> 的对象。
    /// </summary>
    public interface IAwaitable<out TAwaiter, out TResult> where TAwaiter : IAwaiter<TResult>
    {
        TAwaiter GetAwaiter();
    }

    /// <summary>
    /// await 使用的等待器。
    /// </summary>
    public interface IAwaiter : INotifyCompletion
    {
        bool IsCompleted { get; }

        void GetResult();
    }

    /// <summary>
    /// await 使用的、得到 <typeparamref name="TResult"/> 的等待器。
    /// </summary>
    public interface IAwaiter<out TResult> : INotifyCompletion
    {
        bool IsCompleted { get; }

        TResult GetResult();
    }
}
