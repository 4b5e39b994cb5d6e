/*
 * Marks a request type with its API path and request type; RequestBase.GetRequestUrl appends
 * ApiPrefix and then Api to Host.
 */
using System;

namespace Sytazo.Pipe.Http
{
    public class ReqeustAttribute : Attribute
    {
        public string Api { get; private set; }

        public ReqeustType Type { get; private set; }

        public ReqeustAttribute(string api, ReqeustType type)
        {
            this.Api = api;
            this.Type = type;
        }

        public string ApiPrefix { get; set; }
    }
}
