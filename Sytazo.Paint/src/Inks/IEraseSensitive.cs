namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// Called once when erasing begins and once when it completes.
    /// </summary>
    public interface IEraseSensitive
    {
        /// <summary>
        /// 当擦除开始时。
        /// </summary>
        void OnErasingStarted();

        /// <summary>
        /// 当擦除完成时。
        /// </summary>
        void OnErasingCompleted();
    }
}
