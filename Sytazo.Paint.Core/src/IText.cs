/*
 * Describes a text element with plain and rich text and a settable IsSpeeching flag.
 */
namespace Sytazo.Paint
{
    public interface IText : IElement
    {
        string PlainText { get; }
        string RichText { get; }
        bool IsSpeeching { set; get; }
    }
}
