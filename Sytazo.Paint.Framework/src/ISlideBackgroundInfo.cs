namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Describes the background of a slide: a media brush or an image.
    /// </summary>
    public interface ISlideBackgroundInfo
    {
    }
}
