/*
 * Returns contained and selected text editors as read-only lists; both results are annotated never
 * to be null.
 */
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public interface IPaintTextEditors
    {
        [NotNull]
        IReadOnlyList<PaintTextEditor> GetContainsTextEditors();

        [NotNull]
        IReadOnlyList<PaintTextEditor> GetSelectedTextEditors();
    }
}
