namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 错误的Level操作
    /// </summary>
    /// <remarks>
    /// 相关需求：DPT项目里的Ungroup需要给我们只70多个级别，不然会造成后面的无法显示的问题。
    /// 我们提供了<see cref="MoveTo"/>来专门设置一个Level，此处理还是以升级/降级操作实现的，但只操作一轮，不会检测更新后的OtherElementList
    /// </remarks>
    internal interface ILevelErratic
    {
        /// <summary>
        /// 强制移动到指定的Level位置
        /// </summary>
        /// <param name="element">要移动的Element</param>
        /// <param name="level">新的Level</param>
        void MoveTo(string element, LevelInfo level);

        /// <summary>
        /// 结束操作
        /// </summary>
        void EndMove();
    }
}
