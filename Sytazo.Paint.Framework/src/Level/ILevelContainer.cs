namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 级别管理
    /// 用于对Element的Level（z轴层级）进行管理
    /// </summary>
    public interface ILevelContainer : IElementContainer
    {
        /// <summary>
        /// 层级管理
        /// </summary>
        ILevelManager LevelStorage { get; }
    }
}
