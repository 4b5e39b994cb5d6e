namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 层级设置器
    /// </summary>
    public interface ILevelOperator
    {
        /// <summary>
        /// 更新Element“本身”的层级数据
        /// </summary>
        /// <param name="levelStorage">层级管理</param>
        void ApplyLevel(ILevelStorage levelStorage);
    }
}
