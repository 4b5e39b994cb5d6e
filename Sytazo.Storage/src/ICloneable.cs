namespace Sytazo.Storage;

/// <summary>
/// 可克隆接口,该接口提供了Clone方法。
/// </summary>
/// <typeparam name="T">克隆的结果类型。</typeparam>
public interface ICloneable<out T>
    where T : SaveInfo
{
    /// <inheritdoc cref="ICloneable.Clone" />
    T Clone();
}
