/*
 * Lists only references counted since the last Reset, hiding entries whose counter is still zero.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage
{
    public class CompoundDocumentReferenceManager : TemplateReferenceManager
    {
        public sealed override IList<ReferenceInfo> References =>
            base.References.Where(r => r.Counter > 0).ToList();
    }
}
