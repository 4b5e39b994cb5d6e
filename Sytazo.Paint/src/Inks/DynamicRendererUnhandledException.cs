/*
 * Exception subclass that passes a message and an inner exception straight to the base
 * constructor.
 */
namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔迹输入线程里 <see cref="DynamicRenderer"/> 未处理的异常，转到主线程抛出
    /// </summary>
    public class DynamicRendererUnhandledException : Exception
    {
        public DynamicRendererUnhandledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
