namespace Sytazo
{
    /// <summary>
    /// 应用程序信息，取自程序集的特性。
    /// </summary>
    public interface IAppInfo
    {
        string CopyRight { get; }

        string Version { get; }

        string ProductName { get; }

        string Company { get; }

        /// <summary>
        /// 取 <see cref="AssemblyInfoAttribute"/> 中键为 <paramref name="key"/> 的值。
        /// </summary>
        string this[string key] { get; }
    }
}
