/*
 * Exposes one shared, already finished Task, built from a completed Task<bool>.
 */
using System.Threading.Tasks;

namespace Sytazo.Threading
{
    /// <summary>
    /// 一个已经完成的任务。
    /// </summary>
    public static class CompletedTask
    {
        public static Task Value { get; } = Task.FromResult(true);
    }
}
