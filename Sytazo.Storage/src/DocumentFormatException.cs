/*
 * Bundles the errors and warnings found while reading a document, and can also carry the partly
 * read model. Message and Info come from the first error, or from the first warning when there are
 * no errors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Sytazo.Storage
{
    public class DocumentFormatException : DocumentException
    {
        public override string Message

        {
            get
            {
                // An empty error list gives the fixed fallback text, and so does a null first
                // entry, through the null-conditional.
                return InternalExceptions.FirstOrDefault()?.Message ?? "文档包含无法识别的内容";
            }
        }

        public IList<StorageException> InternalExceptions { get; }

        public IList<StorageException> Warnings { get; set; }

        public StorageModel Model { get; }

        /// <summary>
        /// This form sets no model and an empty warning list, so Info can only come from the first
        /// error.
        /// </summary>
        public DocumentFormatException(IList<StorageException> exceptions)
            : this(null, new List<StorageException>(0), exceptions)
        {
        }

        public DocumentFormatException(StorageModel model, IList<StorageException> warnings,
            IList<StorageException> errors)
        {
            Model = model;
            Warnings = warnings;
            InternalExceptions = errors;

            // Errors win over warnings for Info; errors must be non-null, and warnings must be too
            // when errors is empty, because Any() is called on them.
            if (errors.Any())
            {
                Info = errors.First().Info;
            }
            else if (warnings.Any())
            {
                Info = warnings.First().Info;
            }
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(base.ToString());
            foreach (var e in InternalExceptions)
            {
                // A null entry adds only an empty line instead of throwing.
                result.AppendLine(e?.ToString());
            }
            return result.ToString();
        }
    }
}
