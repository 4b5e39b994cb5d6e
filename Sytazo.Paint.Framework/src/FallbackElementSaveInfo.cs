using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 用于兼容一些未知元素的显示的回退元素。
    /// </summary>
    [SaveInfoContract("Fallback", Description = "当元素无法解析时的回退元素", IsFallbackElement = true)]
    public class FallbackElementSaveInfo : ElementSaveInfo
    {
    }
}
