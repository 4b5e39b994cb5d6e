namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// 更新 <see cref="BoardSettings" /> 的能力。
    /// </summary>
    public interface IUpdateBoardSettings
    {
        /// <summary>
        /// 一旦 <see cref="BoardSettings" /> 发生变更，就不能同时订阅两个 <see cref="BoardSettings" /> 了，而是需要取消订阅之前的，重新订阅新的。
        /// 为此，需要重写此方法做针对性刷新的。
        /// <para>
        /// 不推荐直接订阅 <see cref="BoardSettings.OnBoardSettingsUpdate"/>，
        /// 至少时不适应 <see cref="BoardSettings" /> 发生变动的情况，需要自己对齐进行处理，而重写此方法。
        /// </para>
        /// </summary>
        void UpdateBoardSettings(BoardSettings boardSettings);
    }
}
