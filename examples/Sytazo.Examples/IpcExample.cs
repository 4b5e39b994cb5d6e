using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IPC.Framework;

namespace Sytazo.Examples
{
    /// <summary>
    /// ipc server &lt;port&gt;: hosts the message bus on net.tcp://localhost:&lt;port&gt;/ipc until Enter, printing what
    /// arrives and answering requests. ipc client &lt;port&gt; &lt;message&gt;: connects, notifies the server and
    /// broadcasts the message, requests with it and prints the answer.
    /// </summary>
    internal static class IpcExample
    {
        public static int Run(string[] args)
        {
            var server = args.Length == 2 && args[0] == "server";
            if (!(server || args.Length == 3 && args[0] == "client") || !int.TryParse(args[1], out var port))
            {
                Console.WriteLine("usage: ipc server <port> | ipc client <port> <message>");
                return 2;
            }
            // Both sides take a binding without reliable session, which Mono lacks; Start(address) has one.
            var address = new Uri($"net.tcp://localhost:{port}/ipc");
            try
            {
                return server ? Server(address) : Client(address, args[2]);
            }
            catch (Exception e) when (e is CommunicationException || e is System.Net.Sockets.SocketException)
            {
                Console.WriteLine($"{address}: {e.Message}");
                return 1;
            }
        }

        static int Server(Uri address)
        {
            var server = new ServerService();
            server.ErrorOccurred += (s, e) => Console.WriteLine($"error {e.ErrorType}: {e.Exception.Message}");
            server.RegisterInspector("print", m => Console.WriteLine($"{m.Header.Type} {m.Header.Id} from {m.Header.SourceId} to {m.Header.TargetId}: {m.Content}"));
            server.RegisterResponder("echo", m => server.MessageFactory.GetRespond(m, $"echo: {m.Content} (clients: {string.Join(", ", server.ClientIDs)})"));
            server.Start(address, new NetTcpBinding());
            Console.WriteLine($"listening on {address}; Enter stops");
            Console.ReadLine();
            server.Stop();
            return 0;
        }

        static int Client(Uri address, string text)
        {
            var client = new ClientService("client-" + Environment.TickCount % 10000);
            var answered = new ManualResetEventSlim();
            client.RegisterProcessor("say", m => Console.WriteLine($"broadcast from {m.Header.SourceId}: {m.Content}"));
            client.Start(address, new NetTcpBinding());
            Console.WriteLine($"{client.MessageFactory.SourceId} {client.State}");
            client.SendAsync(client.MessageFactory.GetNotifyServer("say", text));
            client.SendAsync(client.MessageFactory.GetBroadcast("say", text));
            client.RequestAsync(client.MessageFactory.GetRequestServer("echo", text), m =>
            {
                Console.WriteLine("answer: " + m.Content);
                answered.Set();
            });
            var ok = answered.Wait(TimeSpan.FromSeconds(10));
            if (!ok) Console.WriteLine("no answer");
            // Mono's client Close waits a minute for the end of the session: the disconnect is sent at once.
            Task.Run(client.Stop).Wait(TimeSpan.FromSeconds(1));
            return ok ? 0 : 1;
        }
    }
}
