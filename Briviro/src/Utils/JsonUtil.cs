/*
 * Converts objects to and from UTF-8 JSON with Newtonsoft.Json. When normal binding cannot find
 * that library, it loads it from a resource embedded in this assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Briviro.Utils
{
    public static class JsonUtil
    {
        static JsonUtil()
        {
            // Hooked in the static constructor, so it is registered once, on first use of the
            // class.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Returning null for other names leaves their resolution to other handlers.
            if (!args.Name.StartsWith("Newtonsoft.Json"))
            {
                return null;
            }

            // The resource name is matched case-insensitively on its ending, and the first match
            // is loaded.
            var resName = typeof (JsonUtil).Assembly.GetManifestResourceNames().FirstOrDefault(x => x.ToLower().EndsWith("newtonsoft.json.dll"));
            if (resName == null)
            {
                return null;
            }

            using (Stream ms = typeof (JsonUtil).Assembly.GetManifestResourceStream(resName))
            {
                if (ms == null)
                {
                    return null;
                }

                byte[] buffer = new byte[ms.Length];
                ms.Read(buffer, 0, buffer.Length);
                return Assembly.Load(buffer);
            }
        }

        public static byte[] ToJson<T>(T obj)
        {
            var jsonInfo = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
            return Encoding.UTF8.GetBytes(jsonInfo);
        }

        public static T ToObject<T>(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);
        }

        public static T ToObject<T>(string jsonString, T entry)
        {
            // entry only lets the compiler infer T; its value is not read.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
