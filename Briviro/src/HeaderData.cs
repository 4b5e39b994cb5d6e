using System.Runtime.Serialization;

namespace Briviro
{
    /// <summary>
    /// Reads only the header of a cached upload, so a cache file can be checked before it is sent again.
    /// </summary>
    [DataContract]
    public class HeaderData<T>
    {
        [DataMember(Name = "header")]
        public T Header;

        public HeaderData(T header)
        {
            Header = header;
        }
    }
}
