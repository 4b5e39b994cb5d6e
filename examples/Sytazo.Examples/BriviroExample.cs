using System;
using System.Net;
using Briviro;
using Briviro.Utils;

namespace Sytazo.Examples
{
    /// <summary>
    /// briviro &lt;server-url&gt; &lt;event-id&gt; [value]: posts one event the way the SDK uploads it, through the given
    /// server as HTTP proxy (the stand-in stubs/Briviro.AnalyticsServer), and says whether it was accepted or cached.
    /// </summary>
    internal static class BriviroExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: briviro <server-url> <event-id> [value]");
                return 2;
            }
            WebRequest.DefaultWebProxy = new WebProxy(args[0]);
            var session = Guid.NewGuid().ToString("N");
            var bodyEvent = args.Length > 2 ? new BodyEventWithValue(args[1], args[2]) : new BodyEvent(args[1]);
            bodyEvent.SessionId = session;
            var task = new EventTaskItem<BodyEvent>(bodyEvent)
            {
                Header = new Header("Sytazo.Examples", "1.0.0", "example", false),
                Launch = new Launch(session),
                CacheFolder = AppPath.UserAnalyzeFolder
            };
            var accepted = false;
            task.Successed += (s, e) => accepted = true;
            task.Do();
            Console.WriteLine(accepted ? "posted, the server accepted it" : "not accepted: cached in " + task.CacheFolder);
            return accepted ? 0 : 1;
        }
    }
}
