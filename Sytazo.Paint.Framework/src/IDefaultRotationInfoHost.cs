
/*
 * Internal contract reporting whether its host's rotation info is visible by default.
 */
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 这个承载对象具有默认的旋转可见性
    /// </summary>
    internal interface IDefaultRotationInfoHost
    {
        bool IsVisibleByDefault { get; }
    }
}
