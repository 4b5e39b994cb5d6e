namespace Sytazo.Paint
{
    public enum InputSource
    {
        /// <summary>
        /// 本地输入源
        /// </summary>
        Local,
        /// <summary>
        /// 远程输入源
        /// </summary>
        Remote
    }
}
