/*
 * Turns a JSON response body into a response object, either as a new instance of a chosen type or
 * by filling the current instance in place. Both paths encode the text as UTF-8 and pass the bytes
 * to JsonUtility.Deserialize with the target type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Sytazo.Pipe.Http
{
    /// <summary>
    /// JSON数据类型的响应数据
    /// </summary>
    [DataContract]
    public abstract class JsonResponse : ResponseBase
    {
        /// <summary>
        /// 转换成自身实例
        /// </summary>
        /// <typeparam name="TResponse">响应数据类型</typeparam>
        /// <param name="html">请求回来的HTML</param>
        /// <returns>自身实例对象</returns>
        public static TResponse FromHtml<TResponse>(string html) where TResponse : ResponseBase, new()
        {
            var data = Encoding.UTF8.GetBytes(html);
            // The as cast yields null rather than throwing when the deserialized object is not a
            // TResponse.
            return JsonUtility.Deserialize(typeof (TResponse), data) as TResponse;
        }

        /// <summary>
        /// 解析HTML
        /// </summary>
        /// <param name="html">HTML字符串</param>
        public override void ParseHtml(string html)
        {
            // Html is stored before deserializing, so it is kept even if parsing throws.
            Html = html;
            var data = Encoding.UTF8.GetBytes(html);
            var response = JsonUtility.Deserialize(GetType(), data);
            // Copies each public property of the deserialized copy onto this instance by matching
            // name.
            GetType()
                .GetProperties()
                .ToList()
                .ForEach((p) =>
                {
                    foreach (var prop in response.GetType().GetProperties().Where((prop) => p.Name == prop.Name))
                        try
                        {
                            // An ArgumentException, such as one from a property without a setter,
                            // skips that property so the rest still copy.
                            p.SetValue(this, prop.GetValue(response, null), null);
                        }
                        catch (ArgumentException)
                        {
                        }
                });
        }
    }
}
