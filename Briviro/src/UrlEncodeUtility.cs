/*
 * Request signing and URL encoding. GetSign collects DataMember name/value pairs from the given
 * properties and URL-encodes string properties on the object itself. It then sorts the pairs by
 * name, joins them as an encoded query string and returns the HMAC-SHA256 of that string in hex.
 * JavaUrlEncode does the per-character encoding used for both steps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Briviro
{
    static class SignUtility
    {
        public static string GetSign(object obj, PropertyInfo[] propertyInfos)
        {
            Dictionary<string,string> dictionary = new Dictionary<string, string>();
            foreach (PropertyInfo info in propertyInfos)
            {
                DataMemberAttribute dataMember = AttributeUtility<DataMemberAttribute>.GetFirstCustomAttribute(info);
                // Properties without DataMember are skipped, and a later property with the same
                // member name is ignored, so the first one wins.
                if (dataMember!=null&&!dictionary.ContainsKey(dataMember.Name))
                {
                    object o = info.GetValue(obj, null);
                    if (o is string)
                    {
                        // Writes the encoded text back into the object, but the dictionary gets o,
                        // the value read before encoding, so the signature covers the original
                        // text encoded once below.
                        info.SetValue(obj, UrlEncodeUtility.JavaUrlEncode((string) o, Encoding.UTF8),null);
                    }
                    dictionary.Add(dataMember.Name,o?.ToString() ?? "");
                }
            }
            StringBuilder sb = new StringBuilder();
            if (dictionary.Any())
            {
                bool first = true;
                // OrderBy uses the default string comparer, e.g. actionType, appVersion,
                // channelName, deviceId, systemCode, userId; a null value was stored as empty
                // text, giving "key=".
                foreach (var data in dictionary.OrderBy(r=>r.Key))
                {
                    string value = UrlEncodeUtility.JavaUrlEncode(data.Value, Encoding.UTF8);
                    if (first)
                    {
                        sb.Append(string.Format("{0}={1}", data.Key, value));
                        first = false;
                    }
                    else
                    {
                        sb.Append(string.Format("&{0}={1}", data.Key, value));
                    }
                }
            }
            // With no pairs, the HMAC is taken over an empty string; the key is a fixed constant,
            // and the 32-byte digest becomes 64 lowercase hex characters.
            return Hmacsha256(sb.ToString(), "YOUR_SIGN_KEY");}

        private static string Hmacsha256(string value, string password)
        {
            using (HMACSHA256 mac = new HMACSHA256(Encoding.UTF8.GetBytes(password)))
            {
                byte[] datum = mac.ComputeHash(Encoding.UTF8.GetBytes(value));
                StringBuilder sBuilder = new StringBuilder();
                foreach (var data in datum)
                {
                    sBuilder.Append(data.ToString("x2"));
                }
                return sBuilder.ToString()   ;
            }
        }

      
    }
    static  class UrlEncodeUtility
    {
        public static string JavaUrlEncode(string value, Encoding encoding)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string encodeString = value;
            for (int i = 0; i < encodeString.Length; i++)
            {
                // A surrogate pair is encoded as one unit; the i++ inside Substring plus the
                // loop's own increment skip both halves.
                string sourceOfChar = char.IsSurrogatePair(encodeString, i) ? encodeString.Substring(i++, 2) : encodeString[i].ToString();
                string destination = HttpUtility.UrlEncode(sourceOfChar, encoding);
                switch (sourceOfChar)
                {
                    case "+":
                        destination = "%2b";
                        break;
                    case " ":
                        destination = "%20";
                        break;
                    case "~":
                        destination = "~";
                        break;
                    case "'":
                        destination = "'";
                        break;
                }
                // Changed text is upper-cased, so percent escapes get uppercase hex: "a+b" gives
                // "a%2Bb" and "a b" gives "a%20b". A null value throws on Length.
                stringBuilder.Append(sourceOfChar != destination ? destination?.ToUpper() : sourceOfChar);
            }
            return stringBuilder.ToString();
        }
    }
}
