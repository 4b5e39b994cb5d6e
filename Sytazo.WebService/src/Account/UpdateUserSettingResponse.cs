/*
 * Adds no members of its own, so the update's outcome is read through AccountResponse.
 */
using System.Runtime.Serialization;
using Sytazo.Pipe.Http;

namespace Sytazo.WebService.Account
{
    [DataContract]
    class UpdateUserSettingResponse : AccountResponse
    {
    }
}
