/*
 * Extension shortcuts for default Newtonsoft.Json serialization, used for every message that
 * crosses the wire.
 */
using Newtonsoft.Json;


namespace Sytazo.IPC
{

	internal static class Serializer
	{
		public static string ToJson(this object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public static T ToObject<T>(this string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
