namespace Sytazo.Paint
{
    /// <summary>
    /// 占位符类型。
    /// </summary>
    public enum PlaceholderType
    {
        /// <summary>
        /// 空。
        /// </summary>
        None,
        /// <summary>
        /// 标题
        /// </summary>
        Title,
        /// <summary>
        /// 副标题
        /// </summary>
        Subtitle,
        /// <summary>
        /// 正文
        /// </summary>
        Body
    }
}
