/*
 * Recognizes a source URI and rewrites it, either directly or as a task.
 */
using System;
using System.Threading.Tasks;

namespace Sytazo.Paint
{
    public interface ISourceInterpreter
    {
        bool IsMatch(Uri source);
        Uri ParseSource(Uri source);
        Task<Uri> ParseSourceAsync(Uri source);
    }
}
