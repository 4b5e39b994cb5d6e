/*
 * Saved board root, holding only the ids of its slides; the slide contents are stored as separate
 * entries.
 */
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Board")]
    public class BoardSaveInfo : SaveInfo
    {
        [SaveInfoMember("Slides", IsRequired = true, Description = "页面Id集合")]
        public IList<string> SlideIds { get; set; }
    }
}
