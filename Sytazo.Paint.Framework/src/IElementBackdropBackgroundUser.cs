/*
 * Reports which backdrop kind an element uses for its background.
 */
namespace Sytazo.Paint.Framework
{
    public interface IElementBackdropBackgroundUser
    {
        ElementBackdropType BackdropBackgroundType { get; }
    }
}
