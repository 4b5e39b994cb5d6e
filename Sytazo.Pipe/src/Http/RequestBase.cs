/*
 * Holds what every request shares: the target host, the timeout and URL building. The host lives
 * in one static field, so setting Host on any request changes it for all of them.
 */
using System;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Http
{
    [DataContract]
    public abstract class RequestBase
    {
        private const string HostPrefix = "http://";
        protected static int DefaultTimeOut = 10000;
        private static string _host;

        public abstract byte[] GetRequestData();

        private int _timeOut;

        public string Host
        {
            get { return _host; }
            set
            {
                // Null or empty input is ignored and the previous host kept.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (value.StartsWith(HostPrefix, StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    _host = value;
                    return;
                }

                _host = HostPrefix + value;
            }
        }

        public int TimeOut
        {
            get
            {
                // A zero or negative timeout is replaced by DefaultTimeOut when read, and the
                // replacement is stored.
                if (_timeOut <= 0)
                {
                    _timeOut = DefaultTimeOut;
                }
                return _timeOut;
            }
            set
            {
                _timeOut = value;
            }
        }

        public virtual bool IsParametersLegal
        {
            get { return true; }
        }

        public virtual string GetRequestUrl()
        {
            if (!AttributeUtility<ReqeustAttribute>.IsDefined(GetType(), false))
            {
                return Host;
            }

            var attr = AttributeUtility<ReqeustAttribute>.GetFirstCustomAttribute(GetType(), false);
            // A null ApiPrefix interpolates as empty; the parts join with no separator, so Host H,
            // prefix P and Api A give HPA.
            return $"{Host}{attr.ApiPrefix}{attr.Api}";
        }
    }
}
