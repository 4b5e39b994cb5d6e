/*
 * Top-level upload payload combining a one-item launch list, the device header and a typed body;
 * IExtensibleDataObject lets DataContractSerializer keep unknown members through a round trip.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Data<T> : IExtensibleDataObject
    {
        [DataMember(Name = "launch")]
        public List<Launch> Launches;

        [DataMember(Name = "header")]
        public Header Header;

        [DataMember(Name = "body")]
        public T Body;

        public Data(Launch launch, Header header,T body)
        {
            Launches = new List<Launch> { launch };
            Header = header;
            Body = body;
        }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
