using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Http
{
    public class PostFileRequest : RequestBase
    {
        public string FilePath { get; set; }

        public override byte[] GetRequestData()
        {
            return null;
        }

        /// <summary>
        /// Each DataMember property becomes a field keyed by the attribute's Name, or by the
        /// property's name when the attribute gives none. When names
        /// repeat, the first property found wins and the rest are dropped.
        /// </summary>
        public IDictionary<string, string> GetParams()
        {
            var result = new Dictionary<string, string>();

            var allProperties = GetType().GetProperties()
                .ToList()
                .Where(p => AttributeUtility<DataMemberAttribute>.IsDefined(p, false));

            foreach (var property in allProperties)
            {
                string key = AttributeUtility<DataMemberAttribute>.GetFirstCustomAttribute(property, false).Name ?? property.Name;
                if (!result.ContainsKey(key))
                {
                    // ToString is called on the value, so every such property needs a non-null
                    // value.
                    string value = property.GetValue(this, null).ToString();
                    result.Add(key, value);
                }
            }

            return result;
        }
    }
}
