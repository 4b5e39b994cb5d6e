/*
 * Exposes only listing and removal of cached accounts to outside callers.
 */
using System.Collections.Generic;

namespace Sytazo.WebService.Account
{
    public interface IAccountCache
    {
        IList<UserInfo> GetAllUserInfo();
        void Remove(string userId);
    }
}
