/*
 * Runs AccountCache against a fresh temp folder per test and a seed folder holding a User.db to
 * start from. The tests cover insert, lookup, listing, rename and removal, the password stored
 * encrypted in the SQLite file, and how a new store is seeded and then kept.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Sytazo.WebService.Account;
using Sytazo.WebService.Utils;
using Xunit;

namespace Sytazo.WebService.Tests
{
    public class AccountCacheTests
    {
        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "accounts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The folder of the seed User.db that Sytazo.WebService ships (copied to the output).
        /// </summary>
        private static readonly string Seed = AppContext.BaseDirectory;

        /// <summary>
        /// Every field is derived from the id and the Key is EasiUser, so each value read back can
        /// be matched to its user.
        /// </summary>
        private static UserInfo User(string id, long lastTime) =>
            new UserInfo { Key = "EasiUser", Id = id, Name = id + " name", Password = "pw of " + id, Photo = id + ".png", TokenId = "t-" + id, LastTime = lastTime };

        [Fact]
        public void SavedLoginsAreInsertedReadListedRenamedAndRemoved()
        {
            var cache = new AccountCache(NewFolder(), Seed);
            cache.Insert(User("ann", 100));
            cache.Insert(User("bob", 200));

            var ann = cache.GetById("ann");
            Assert.Equal("pw of ann", ann.Password);
            Assert.Equal("t-ann", ann.TokenId);
            Assert.Equal(100, ann.LastTime);
            var all = cache.GetAllUserInfo();
            // The list runs newest LastTime first, bob at 200 before ann at 100, and carries no
            // passwords.
            Assert.Equal(new[] { "bob", "ann" }, all.Select(u => u.Id));
            Assert.All(all, u => Assert.Null(u.Password));

            cache.UpdateName("ann", "Ann B.");
            Assert.Equal("Ann B.", cache.GetById("ann").Name);
            // Inserting bob again replaces his entry; his LastTime drops to 50, so ann now comes
            // first.
            cache.Insert(User("bob", 50));
            Assert.Equal(new[] { "ann", "bob" }, cache.GetAllUserInfo().Select(u => u.Id));

            cache.Remove("bob");
            Assert.Null(cache.GetById("bob"));
            Assert.Equal("ann", cache.GetAllUserInfo().Single().Id);
        }

        [Fact]
        public void StoredPasswordIsEncryptedAndDecryptsBack()
        {
            var folder = NewFolder();
            new AccountCache(folder, Seed).Insert(User("ann", 1));

            using (var connection = new SQLiteConnection("Data Source=" + folder + "\\User.db"))
            {
                connection.Open();
                var stored = (string)new SQLiteCommand("SELECT Password FROM User", connection).ExecuteScalar();
                Assert.NotEqual("pw of ann", stored);
                // Descrypt with the user's Key turns the stored text back into the password.
                Assert.Equal("pw of ann", DesSecurityUtility.Descrypt(stored, "EasiUser"));
            }
        }

        [Fact]
        public void ANewStoreIsSeededFromTheDefaultDatabaseAndThenKept()
        {
            var first = NewFolder();
            new AccountCache(first, Seed).Insert(User("ann", 1));
            var seed = NewFolder();
            // The first store's database, now holding ann, becomes the seed for the next folder.
            File.Copy(first + "\\User.db", Path.Combine(seed, "User.db"));

            var folder = NewFolder();
            new AccountCache(folder, seed).Insert(User("bob", 2));
            Assert.Equal("pw of ann", new AccountCache(folder, seed).GetById("ann").Password);
            // A cache on a folder that already has User.db keeps that file even with an empty seed
            // folder, so bob and ann both remain.
            Assert.Equal(new[] { "bob", "ann" }, new AccountCache(folder, NewFolder()).GetAllUserInfo().Select(u => u.Id));
        }
    }
}
