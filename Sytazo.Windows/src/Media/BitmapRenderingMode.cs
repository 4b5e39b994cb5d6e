/*
 * Bitmap decode and render strategies that trade memory use against sharpness and against when
 * rendering happens.
 */
namespace Sytazo.Windows.Media
{
    public enum BitmapRenderingMode
    {
        //即解码又渲染，用到内存小，清晰度低
        WhenArranged,
        //解码用到内存大，出图后减小图用来渲染，渲染速度快，清晰度高
        LoadForClearer,
        //解码后直接渲染，解码和渲染用到的空间一样
        LoadedOnly,
        //立即渲染：不在可视树中也渲染，卸载时不释放
        Immediately
    }
}
