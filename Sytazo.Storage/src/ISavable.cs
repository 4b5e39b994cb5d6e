namespace Sytazo.Storage
{
    /// <summary>
    /// 可储存对象的非泛型标记接口。
    /// </summary>
    public interface ISavable
    {
    }

    /// <summary>
    /// 可储存的接口。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ISavable<T> : ISavable where T : SaveInfo
    {
        /// <summary>
        /// Returns the current state for saving; SetSaveInfo restores it on load.
        /// </summary>
        T GetSaveInfo();
        void SetSaveInfo(T saveInfo);
    }
}
