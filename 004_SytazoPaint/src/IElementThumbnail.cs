namespace Sytazo.Paint
{
    /// <summary>
    /// 图形缩略图实现接口
    /// </summary>
    public interface IElementThumbnail
    {
        /// <summary>
        /// 获取当前缩略图渲染级别
        /// </summary>
        ElementThumbnailLevel GetThumbnailLevel { get; }
    }
}
