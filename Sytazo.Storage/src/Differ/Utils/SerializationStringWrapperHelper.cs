/*
 * Wraps a stored value string in a root named after a property, in Json or Xml, so that a node
 * parser can read it as one node. Any other serialization type throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Storage.Differ.Utils
{
    /// <summary>
    /// 存储值包装工具
    /// </summary>
    internal static class SerializationStringWrapperHelper
    {
        public static string Wrap(string value, string root, SaveInfoDiffProvider.SerializationType serializationType)
        {
            if (serializationType == SaveInfoDiffProvider.SerializationType.Json)
            {
                return WrapJson(value, root);
            }
            else if (serializationType == SaveInfoDiffProvider.SerializationType.Xml)
            {
                // Xml: the value v with root Items becomes <Items>v</Items>, and the value is
                // inserted as is.
                return string.Format("<{0}>{1}</{0}>", root, value);
            }
            else
            {
                throw new NotSupportedException(string.Format("不支持的序列号类型：{0}", serializationType));
            }
        }

        private static string WrapJson(string multiJson, string root)
        {
            const string flagText = "}{";
            // Line breaks are removed only for the split; a single object is wrapped using its
            // original text.
            string json = multiJson.Replace("\r", "").Replace("\n", "");
            int flagPosition = json.IndexOf(flagText, StringComparison.Ordinal);
            if (flagPosition == -1)
            {
                // Single object: {"a":1} with root R gives {"R":{"a":1}}.
                return string.Format("{{\"{0}\":{1}}}", root, multiJson);
            }
            else
            {
                // Objects written back to back are merged. For {"a":1}{"b":2} the }{ is found at
                // index 6, so the body "a":1 lies between index 1 and index 6. ptr then moves to
                // 8, and the last body "b":2 is cut just before the final brace, giving
                // {"R":{"a":1,"b":2}}.
                int ptr = 1; // 忽略首位
                List<string> jsonSource = new List<string>();
                while (flagPosition > -1)
                {
                    string sub = json.Substring(ptr, flagPosition - ptr);
                    if (!string.IsNullOrWhiteSpace(sub))
                    {
                        jsonSource.Add(sub);
                    }

                    ptr = flagPosition + 2; // 忽略自身
                    flagPosition = json.IndexOf(flagText, flagPosition + 2, StringComparison.Ordinal);
                }
                string lastSub = json.Substring(ptr, json.Length - ptr - 1); // 忽略尾部
                if (!string.IsNullOrWhiteSpace(lastSub))
                {
                    jsonSource.Add(lastSub);
                }
                string joinedJson = string.Join(",", jsonSource);
                return string.Format("{{\"{0}\":{{{1}}}}}", root, joinedJson);
            }
        }
    }
}
