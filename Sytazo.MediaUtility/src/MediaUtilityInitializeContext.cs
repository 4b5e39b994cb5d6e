namespace Sytazo.MediaUtility
{
    /// <summary>
    /// MediaUtility 的初始化上下文
    /// </summary>
    public class MediaUtilityInitializeContext
    {
        /// <summary>
        /// 指定 Sytazo.MediaUtility.exe 的文件。
        /// </summary>
        public System.IO.FileInfo MediaUtilityExeFile { get; set; }
    }
}
