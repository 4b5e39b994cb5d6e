/*
 * Wraps DataContractJsonSerializer to turn objects into JSON bytes and back through memory
 * streams. Serializers are built either for the object's runtime type or for an explicitly given
 * Type, so the reading side must name a compatible type. The Try variants catch every exception
 * and return an empty array or null; the other methods let serializer errors propagate to the
 * caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Sytazo.Pipe
{
    public class JsonUtility
    {
        public static byte[] Serialize<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                // Uses obj.GetType() rather than typeof(T), so a derived object is written with
                // its own contract; a null obj throws NullReferenceException here.
                var serializer = new DataContractJsonSerializer(obj.GetType());
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        public static byte[] TrySerialize<T>(T obj)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    var serializer = new DataContractJsonSerializer(obj.GetType());
                    serializer.WriteObject(stream, obj);
                    return stream.ToArray();
                }
            }
            catch (IOException)
            {
                // Any failure, including a null obj, yields an empty array, the same result in
                // both catch branches.
                return new byte[0];
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        public static byte[] Serialize(Type type, object obj)
        {
            using (var stream = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(type);
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The class constraint lets a failure return null instead of a default value type.
        /// </summary>
        public static T TryDeserialize<T>(byte[] data) where T : class
        {
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var deserializer = new DataContractJsonSerializer(typeof (T));
                    return (T) deserializer.ReadObject(stream);
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var deserializer = new DataContractJsonSerializer(typeof(T));
                return (T)deserializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// The stream stays owned by the caller and is not disposed here.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            var deserializer = new DataContractJsonSerializer(typeof(T));
            return (T)deserializer.ReadObject(stream);
        }

        /// <summary>
        /// Non-generic form for types known only at run time; the caller casts the result.
        /// </summary>
        public static object Deserialize(Type type, byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var deserializer = new DataContractJsonSerializer(type);
                return deserializer.ReadObject(stream);
            }
        }
    }
}
