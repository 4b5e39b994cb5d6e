/*
 * Keeps one process-wide list of compound-document appendant items. Register appends each item as
 * given, with no null or duplicate check.
 */
using System.Collections.Generic;
using Sytazo.Storage;

namespace Sytazo.Paint.Storage
{
    public static class CompoundDocumentAppendantRegister
    {
        #region Variables\Properties

        /// <summary>
        /// Internal code reads this list; it is shared by every caller and never cleared here.
        /// </summary>
        internal static IList<ICompoundDocumentAppendantItem> DocumentAppendantItems { get; } = new List<ICompoundDocumentAppendantItem>();

        #endregion

        #region Functions

        public static void Register(ICompoundDocumentAppendantItem documentAppendant)
        {
            DocumentAppendantItems.Add(documentAppendant);
        }

        #endregion
    }
}
