/*
 * Maps cached accounts to the SQLite table "User" through LinqToDB, one row per UserId, with
 * column names equal to the property names. It also provides the connection type that DBCache
 * creates for each call.
 */
using System;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;
using LinqToDB.Mapping;

namespace Sytazo.WebService.Account
{
    /// <summary>
    /// UserId is the primary key, so AccountCache.Insert replaces a row instead of duplicating it.
    /// UserKey and Password are not null. Rows whose LastTime is null are left out of
    /// GetAllUserInfo.
    /// </summary>
    [Table("User")]
    class UserEntry
    {
        /// <summary>
        /// 用户Key
        /// </summary>
        [Column(nameof(UserKey))]
        [NotNull]
        public string UserKey { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        [Column(nameof(UserId)), NotNull, PrimaryKey]
        public string UserId { get; set; }
        
        /// <summary>
        /// 用户密码
        /// </summary>
        /// <remarks>以账户key+密码的方式加密保存</remarks>
        [Column(nameof(Password))]
        [NotNull]
        public string Password { get; set; }

        /// <summary>
        /// 用户图像
        /// </summary>
        [Column(nameof(UserPhoto))]
        [Nullable]
        public string UserPhoto { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        /// <remarks>方便多用户登录时显示</remarks>
        [Column(nameof(UserName))]
        [Nullable]
        public string UserName { get; set; }

        /// <summary>
        /// 最后使用该账户时使用的token
        /// </summary>
        [Column(nameof(TokenId)), Nullable]
        public string TokenId { get; set; }

        /// <summary>
        /// 上一次使用该账户的时间
        /// </summary>
        [Column(nameof(LastTime)), Nullable]
        public long? LastTime { get; set; }
    }

    class UserDB : DataConnection
    {
        /// <summary>
        /// Returns a table handle bound to this connection, and queries on it run there.
        /// </summary>
        public ITable<UserEntry> Users => this.GetTable<UserEntry>();

        public UserDB()
        {
        }

        public UserDB(string configuration) : base(configuration)
        {
        }

        /// <summary>
        /// DBCache reaches this constructor through Activator, passing the SQLite provider and the
        /// connection string.
        /// </summary>
        public UserDB(IDataProvider dataProvider, string connectionString) : base(dataProvider, connectionString)
        {
        }
    }
}
