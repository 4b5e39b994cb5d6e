/*
 * Keeps a local SQLite store of known accounts so they can be listed and looked up without the
 * server. The constructor seeds the database file from defaultDir when baseDir has none. Every
 * method then hands its query to DBCache, which opens a fresh UserDB connection per call. Insert
 * passes passwords through DesSecurityUtility.Encrypt with the Key constant, and GetById reverses
 * this with DesSecurityUtility.Descrypt.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytazo.WebService.Utils;
using LinqToDB;

namespace Sytazo.WebService.Account
{
    /// <summary>
    ///     账户信息缓存
    /// </summary>
    internal class AccountCache : IAccountCache
    {
        private const string UserCacheName = "User.db";
        private const string Key = "EasiUser";
        private readonly DBCache<UserDB> _innerCache;

        public AccountCache(string baseDir, string defaultDir)
        {
            var path = baseDir + "\\" + UserCacheName;
            // An existing file is kept as it is. Only a missing one is copied from defaultDir, and
            // File.Copy throws if that source is absent too.
            if (!File.Exists(path))
            {
                File.Copy(Path.Combine(defaultDir, UserCacheName), path);
            }
            
            _innerCache = new DBCache<UserDB>("Data Source=" + path);
        }

        public UserInfo GetById(string id)
        {
            // Returns null both when no row has this id and when the query fails, because DBCache
            // logs the exception and returns the default. A null LastTime becomes 0. On the
            // right-hand side, Key is the class constant, not UserInfo.Key.
            return _innerCache.Execute(db =>
                db.Users.Where(u => u.UserId == id)
                    .Select(u => new UserInfo
                    {
                        Name = u.UserName,
                        Id = u.UserId,
                        Key = u.UserKey,
                        Password = DesSecurityUtility.Descrypt(u.Password, Key),
                        Photo = u.UserPhoto,
                        TokenId = u.TokenId,
                        LastTime = u.LastTime ?? 0
                    })
                    .FirstOrDefault());
        }

        public IList<UserInfo> GetAllUserInfo()
        {
            // Rows without LastTime are skipped and the rest come newest first, with only Id, Name
            // and Photo filled in. A failed query yields null, not an empty list.
            return _innerCache.Execute(db =>
                db.Users.Select(u => u).Where(u => u.LastTime != null).OrderByDescending(u => u.LastTime).Select(u =>
                    new UserInfo
                    {
                        Id = u.UserId,
                        Name = u.UserName,
                        Photo = u.UserPhoto
                    }).ToList());
        }

        public void Insert(UserInfo userInfo)
        {
            // InsertOrReplace matches on the UserId primary key, so saving an existing id
            // overwrites that row.
            _innerCache.Execute(db =>
            {
                db.InsertOrReplace(new UserEntry
                {
                    UserKey = userInfo.Key,
                    UserName = userInfo.Name,
                    UserId = userInfo.Id,
                    Password = DesSecurityUtility.Encrypt(userInfo.Password, Key),
                    UserPhoto = userInfo.Photo,
                    TokenId = userInfo.TokenId,
                    LastTime = userInfo.LastTime
                });
            });
        }

        public void UpdateName(string userId, string userName)
        {
            // Changes only UserName. An unknown userId updates no rows and raises nothing.
            _innerCache.Execute(db => { db.Users.Where(c => c.UserId == userId).Set(c => c.UserName, userName).Update(); });
        }

        public void Remove(string userId)
        {
            _innerCache.Execute(db => { db.Users.Where(u => u.UserId == userId).Delete(); });
        }
    }
}
