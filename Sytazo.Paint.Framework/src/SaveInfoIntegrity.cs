/*
 * Save completeness levels; Full is 0 and is therefore the enum's default value.
 */
namespace Sytazo.Paint.Framework
{
    public enum SaveInfoIntegrity
    {
        //
        // 摘要:
        //     全部信息以保存
        Full = 0b00,
        //
        // 摘要:
        //     仅保存自己的信息
        Self = 0b01,
    }
}
