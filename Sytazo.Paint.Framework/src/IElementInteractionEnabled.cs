/*
 * Internal flag that tells whether interaction with an element is enabled.
 */
namespace Sytazo.Paint.Framework
{
    internal interface IElementInteractionEnabled
    {
        bool IsElementInteractionEnabled { get; }
    }
}
