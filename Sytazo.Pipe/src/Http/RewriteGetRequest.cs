/*
 * Builds GET URLs whose parameters are path segments. Each property marked with
 * GetRequestParameterAttribute adds its value, formatted when Format is set, and the values are
 * appended to the base URL in Order. The request sends an empty body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sytazo.Pipe.Http
{
    public class RewriteGetRequest : RequestBase
    {
        public override string GetRequestUrl()
        {
            var items = new List<KeyValuePair<object, int>>();
            foreach (var property in GetType().GetProperties())
            {
                if (property == null)
                {
                    continue;
                }

                if (!AttributeUtility<GetRequestParameterAttribute>.IsDefined(property, false))
                {
                    continue;
                }

                var attr = AttributeUtility<GetRequestParameterAttribute>.GetFirstCustomAttribute(property, false);
                var order = attr.Order;
                object current = property.GetValue(this, null);
                if (!string.IsNullOrEmpty(attr.Format))
                {
                    // Format is a composite format string with the property value as argument 0.
                    current = string.Format(attr.Format, current);
                }
                items.Add(new KeyValuePair<object, int>(current, order));
            }

            var request = base.GetRequestUrl();
            // The sort is stable, so equal Order values keep reflection order. With base B, x at
            // Order 2 and y at Order 1, the result is B/y/x, and a null value adds an empty
            // segment.
            return items.OrderBy(i => i.Value)
                .Select(i => i.Key)
                .Aggregate(request, (current, urlParam) => current + "/" + urlParam);
        }

        public override byte[] GetRequestData()
        {
            return new byte[0];
        }
    }

    public class GetRequestParameterAttribute : Attribute
    {
        public int Order { get; set; }

        public string Format { get; set; }
    }
}
