/*
 * Save contract "Reference" holding the relationship map that ReferenceProvider writes and reads
 * back. The constructor starts with an empty list.
 */
using System.Collections.Generic;

namespace Sytazo.Storage
{
    [SaveInfoContract("Reference")]
    public class ReferenceSaveInfo : SaveInfo
    {
        [SaveInfoMember("Relationships", IsRequired = true)]
        public IList<RelationshipSaveInfo> Relationships { get; set; }

        public ReferenceSaveInfo()
        {
            Relationships = new List<RelationshipSaveInfo>();
        }
    }
}
