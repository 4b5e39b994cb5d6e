using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 请在继承实现此接口类型的代码里，在需要的方法实现数据更新，并触发事件。
    /// </summary>
    public interface IActiveModeController
    {
        /// <summary>
        /// 当前模式
        /// </summary>
        Mode ActiveMode { get; }

        /// <summary>
        /// 设置当前模式
        /// </summary>
        /// <param name="mode"></param>
        void SetActiveMode([NotNull] Mode mode);

        /// <summary>
        /// 请在继承实现此接口的类的实现里，在需要的方法里执行此方法。
        /// </summary>
        void InvalidateActiveMode();
    }
}
