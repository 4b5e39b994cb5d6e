namespace Sytazo.Paint.Table
{
    /// <summary>
    /// AddListener and RemoveListener are expected to come in pairs, so handlers are not attached
    /// twice or left behind.
    /// </summary>
    public interface ICellEventOperator
    {
        /// <summary>
        /// 添加监听
        /// </summary>
        void AddListener();

        /// <summary>
        /// 移除监听
        /// </summary>
        void RemoveListener();
    }
}
