namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// 提供附属配置项的能力。
    /// </summary>
    /// <typeparam name="T">指定的配置项类型。</typeparam>
    public interface IAttachedSetting<out T> where T : BoardFilterSettings
    {
        /// <summary>
        /// <see cref="BoardFilterSettings"/> 数据模型。
        /// </summary>
        T Settings { get; }
    }
}
