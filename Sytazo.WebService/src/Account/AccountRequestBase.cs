using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Sytazo.Pipe;
using Sytazo.Pipe.Http;

namespace Sytazo.WebService.Account
{
    /// <summary>
    /// The fields of an account request: each [DataMember] property, under its member name.
    /// </summary>
    [DataContract]
    public abstract class AccountRequestBody
    {
        public IDictionary<string, string> GetParameters()
        {
            var parameters = new Dictionary<string, string>();
            foreach (var property in GetType().GetProperties())
            {
                var member = property.GetCustomAttribute<DataMemberAttribute>();
                if (member != null)
                    parameters[member.Name ?? property.Name] = property.GetValue(this, null)?.ToString();
            }
            return parameters;
        }
    }

    /// <summary>
    /// An account request whose body's fields are sent as one JSON object.
    /// </summary>
    [DataContract]
    public abstract class AccountRequestBase<TBody> : JsonRequest where TBody : AccountRequestBody
    {
        public TBody Body { get; set; }

        public override byte[] GetRequestData()
        {
            return JsonUtility.Serialize(Body);
        }
    }

    /// <summary>
    /// A GET sends no body, so the body's fields go into the query string.
    /// </summary>
    [DataContract]
    public abstract class AccountGetRequestBase<TBody> : AccountRequestBase<TBody> where TBody : AccountRequestBody
    {
        public override string GetRequestUrl()
        {
            return base.GetRequestUrl() + "?" + string.Join("&",
                Body.GetParameters().Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }

    /// <summary>
    /// The account server's reply: a code (AccountResponseCode) and a message.
    /// </summary>
    [DataContract]
    public class AccountResponse : JsonResponse
    {
        [DataMember(Name = "code")]
        public AccountResponseCode Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        public override bool Succeed => Code == AccountResponseCode.OK;
    }
}
