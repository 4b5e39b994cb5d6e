/*
 * Data record for one stored reference: its absolute path, id, hash and a counter.
 */
namespace Sytazo.Storage
{
    public class ReferenceInfo
    {
        public string AbsolutePath { get; set; }

        public string ReferenceId { get; set; }

        public string Hash { get; set; }

        public int Counter { get; set; }
    }
}
