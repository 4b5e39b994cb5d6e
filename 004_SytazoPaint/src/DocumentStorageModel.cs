/*
 * Storage layout of a saved document: one Board entry plus one entry per slide under the Slides
 * path.
 */
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [StorageInfoContract]
    public class DocumentStorageModel : CompoundDocumentStorageModel
    {
        [StorageInfoMember(Name = "Board")]
        public BoardSaveInfo Board { get; set; }

        /// <summary>
        /// Slide entries are named from the pattern Slide_{0} and found on load by the regex Slide_
        /// followed by digits, so whatever fills the placeholder must be digits.
        /// </summary>
        [StorageInfoMember(Name = "Slide_{0}", NameRegex = "Slide_[\\d]+", Path = "Slides")]
        public IList<SlideSaveInfo> Slides { get; set; }
    }
}
