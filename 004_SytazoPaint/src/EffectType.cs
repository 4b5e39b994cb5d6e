/*
 * Names three picture effect kinds: shadow, reflection and mirror.
 */
namespace Sytazo.Paint
{
    public enum EffectType
    {
        //图片阴影效果
        Shadow,
        //图片倒影效果
        Reflection,
        //图片镜像效果
        Mirror
    }
}
