/*
 * Declares an empty internal class with no members.
 */
namespace Sytazo.Paint
{
    internal class ElementTranslationForDevice
    {
    }
}
