/*
 * Formats a log entry as the context's own ToString, or as an empty string when that returns null.
 */
namespace Sytazo.IO
{
    class DefaultLogValuesFormatter : ILogValuesFormatter
    {
        public string Format(in LogValueContext context)
        {
            return context.ToString() ?? "";
        }
    }
}
