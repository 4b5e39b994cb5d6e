/*
 * One entry of the reference map, holding a reference id, its target path in the document and a
 * hash stored under "Hash". Id and Target are required.
 */
namespace Sytazo.Storage
{
    [SaveInfoContract("Relationship")]
    public class RelationshipSaveInfo : SaveInfo
    {
        [SaveInfoMember("Id", IsRequired = true)]
        public string Id { get; set; }

        [SaveInfoMember("Target", IsRequired = true)]
        public string Target { get; set; }

        [SaveInfoMember("Hash")]
        public string HashCode { get; set; }
    }
}
