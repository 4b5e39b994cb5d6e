using System;
using System.IO;
using Sytazo.WebService.Account;

namespace Sytazo.Net.Examples
{
    /// <summary>
    /// webservice &lt;folder&gt; [add &lt;id&gt; &lt;name&gt; &lt;password&gt;]: saves a login in the folder's User.db (copied
    /// from Sytazo.WebService's empty seed when missing, the password DES-encrypted), then lists the saved logins, newest first. It
    /// needs a .NET (net10.0) examples host: the net48 one cannot restore System.Data.SQLite's .NET Framework natives, and linq2db fails
    /// under Mono.
    /// </summary>
    internal static class WebServiceExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1 && !(args.Length == 5 && args[1] == "add"))
            {
                Console.WriteLine("usage: webservice <folder> [add <id> <name> <password>]");
                return 2;
            }
            AccountCache cache;
            try
            {
                cache = new AccountCache(args[0], AppContext.BaseDirectory);
            }
            catch (IOException exception)
            {
                // The seed cannot be copied where the folder's User.db goes.
                Console.WriteLine($"the login was not saved: {exception.Message}");
                return 1;
            }
            if (args.Length == 5)
            {
                cache.Insert(new UserInfo { Key = "EasiUser", Id = args[2], Name = args[3], Password = args[4], LastTime = DateTime.Now.Ticks });
                // The cache logs and swallows a database it cannot open; the login then does not read back.
                if (cache.GetById(args[2]) is not { } saved)
                {
                    Console.WriteLine($"the login {args[2]} was not saved: {args[0]}'s User.db could not be opened");
                    return 1;
                }
                Console.WriteLine($"saved {args[2]}; its password reads back as \"{saved.Password}\"");
            }
            if (cache.GetAllUserInfo() is not { } users)
            {
                Console.WriteLine($"{args[0]}'s User.db could not be read");
                return 1;
            }
            foreach (var user in users)
                Console.WriteLine($"{user.Id}\t{user.Name}");
            return 0;
        }
    }
}
