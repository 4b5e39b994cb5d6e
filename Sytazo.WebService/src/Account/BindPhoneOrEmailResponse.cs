/*
 * Adds no members of its own, so a bind reply is read only through AccountResponse.
 */
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    class BindPhoneOrEmailResponse : AccountResponse
    {
    }
}
