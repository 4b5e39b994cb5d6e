namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Tells local input apart from remote operations when recording undo history.
    /// </summary>
    public enum InputSource
    {
        /// <summary>
        /// 本地的笔触操作
        /// </summary>
        Local,
        /// <summary>
        /// 远程操作（全部加入撤销重做栈中）
        /// </summary>
        Remote,
    }
}
