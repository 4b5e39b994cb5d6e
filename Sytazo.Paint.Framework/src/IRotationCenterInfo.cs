/*
 * Visibility flag whose setter also takes whether the user set it.
 */
namespace Sytazo.Paint.Framework
{
    public interface IRotationCenterInfo
    {
        bool IsVisible { get; }

        void SetVisible(bool isVisible, bool isSetByUser);
    }
}
