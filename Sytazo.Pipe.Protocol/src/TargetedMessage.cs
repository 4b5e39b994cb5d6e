/*
 * Wraps another message's bytes with a sender and a list of target names, registered under id 9902
 * as MessageType.Specific. The layout is this message's JSON, carrying the SENDER and TARGETS
 * names, as a length-prefixed block, followed by the inner bytes to the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Protocol
{
    [Message(SpecificMessageIds.TargetedMessage, MessageType.Specific)]
    [DataContract]
    public class TargetedMessage : IMessage
    {
        [DataMember(Name = "SENDER")]
        public string Sender { get; set; }

        [DataMember(Name = "TARGETS")]
        public List<string> Targets { get; set; }

        public byte[] SubMessageData { get; private set; }

        /// <summary>
        /// The parameterless constructor is what MessageLoader and BasicMessageParser use through
        /// Activator.CreateInstance.
        /// </summary>
        public TargetedMessage()
        {
        }

        public TargetedMessage(byte[] messageData, string sender, List<string> targets)
        {
            SubMessageData = messageData;
            Sender = sender;
            Targets = targets;
        }

        public byte[] ToBinary()
        {
            var selfData = JsonUtility.Serialize(this);
            var builder = new BytesBuilder();
            builder.AppendWithLength(selfData);
            builder.Append(SubMessageData);
            return builder.ToBytes();
        }

        public void FromBinary(byte[] data)
        {
            var reader = new BytesReader(data);
            var selfData = reader.ReadBytesByLength();

            var message = JsonUtility.Deserialize(GetType(), selfData);
            // Each public property is copied by name from a temporary deserialized instance.
            GetType().GetProperties().ToList().ForEach(p =>
            {
                foreach (var prop in message.GetType().GetProperties().Where(prop => p.Name == prop.Name))
                {
                    p.SetValue(this, prop.GetValue(message, null), null);
                }
            });
            // SubMessageData is then set from the rest of the frame, after the JSON copy.
            SubMessageData = reader.ReadBytes();

        }
    }
}
