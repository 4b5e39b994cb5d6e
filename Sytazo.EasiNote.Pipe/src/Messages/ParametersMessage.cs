/*
 * Message body made of an ordered list of strings, serialized with DataContractJsonSerializer as a
 * JSON object whose array is named Paras. Subclasses expose typed properties that read and write
 * fixed slots. For example, a ResponseMessage with Code 1 becomes {"Paras":["1"]}.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    public class ParametersMessage : IMessage
    {
        private ParameterList Parameter { get; set; }

        protected string GetParameter(int index)
        {
            // Reading past the end gives an empty string instead of throwing. The list can also be
            // null after FromBinary, because data-contract deserialization skips the constructor.
            if (Parameter == null || Parameter.Parameters == null || Parameter.Parameters.Count <= index)
            {
                return string.Empty;
            }

            return Parameter.Parameters[index];
        }

        protected void SetParameter(string value, int index)
        {
            if (Parameter == null)
            {
                Parameter = new ParameterList();
            }
            if (Parameter.Parameters == null)
            {
                Parameter.Parameters = new List<string>();
            }

            if (Parameter.Parameters.Count > index)
            {
                Parameter.Parameters[index] = value;
            }
            else
            {
                // Gaps are padded with empty strings, so setting index 2 on an empty list gives
                // "", "", value.
                for (int count = Parameter.Parameters.Count; count < index; count++)
                {
                    Parameter.Parameters.Add(string.Empty);
                }

                Parameter.Parameters.Add(value);
            }
        }

        public byte[] ToBinary()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ParameterList));
                ser.WriteObject(ms, Parameter);
                return ms.ToArray();
            }
        }

        public void FromBinary(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ParameterList));
                // Replaces any parameters that were set before.
                Parameter = (ParameterList)ser.ReadObject(ms);
            }
        }

        [DataContract]
        private sealed class ParameterList
        {
            [DataMember(Name = "Paras")]
            public List<string> Parameters { get; set; }

            public ParameterList()
            {
                Parameters = new List<string>();
            }
        }
    }
}
