/*
 * Names the effect kinds an element can carry: shadow, reflection and mirror.
 */
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 效果，暂时仅支持影子和倒影，以及软件外的镜像。
    /// </summary>
    public enum EffectType
    {
        Shadow = 0,

        Reflection = 1,

        Mirror = 2
    }
}
