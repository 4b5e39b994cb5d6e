namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 层级管理
    /// </summary>
    /// <remarks>
    /// 每个层级对象维护一个层级并不是必须的，也不是每个管理器对象都必须实现IELementLevelSetter。
    /// </remarks>
    public interface ILevelStorage : ILevelManager
    {
        /// <summary>
        /// 添加一个元素
        /// </summary>
        /// <param name="element">添加的元素</param>
        void AddElement(ILevelElement element);
    }
}
