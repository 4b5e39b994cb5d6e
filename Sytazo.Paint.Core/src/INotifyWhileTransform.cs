/*
 * Declares two callbacks, OnTransformStarted and then OnTransformCompleted, around a transform.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 当元素的形变开始和结束时进行通知
    /// </summary>
    public interface INotifyWhileTransform
    {
        void OnTransformStarted();
        void OnTransformCompleted();
    }
}
