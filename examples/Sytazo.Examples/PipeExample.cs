/*
 * Starts a message server on a port, 3123 by default, and connects two clients that name
 * themselves in a handshake: a whiteboard and a companion. The companion sends an insert-picture
 * message carrying the file's absolute path. The whiteboard's handler marks the run as routed. The
 * run waits up to three seconds, then closes both clients and the server, and exits 0 only if the
 * picture reached the whiteboard.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Sytazo.EasiNote.Pipe;
using Sytazo.EasiNote.Pipe.Messages;
using Sytazo.Pipe;

namespace Sytazo.Examples
{
    internal static class PipeExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: pipe <picture file> [port]");
                return 2;
            }
            var port = args.Length > 1 ? int.Parse(args[1]) : 3123;
            var server = new MessageServer(port);
            server.Start();

            var board = Connect(port, "EasiNote");
            var done = new ManualResetEventSlim();
            var routed = false;
            // The handler sets both the routed flag and the event, so the wait below ends as soon
            // as the picture arrives.
            board.Register<InsertPictureMessage>((s, e) => { Console.WriteLine("whiteboard got InsertPicture " + e.Message.FilePath); routed = true; done.Set(); });
            // The whiteboard stays connected for 300 ms before the companion joins.
            Thread.Sleep(300);

            var companion = Connect(port, "VelsatecLink");
            // A response code of "1" does not end the wait, and any other code does.
            companion.Register<ResponseMessage>((s, e) => { Console.WriteLine("companion got Response Code " + e.Message.Code); if (e.Message.Code != "1") done.Set(); });
            var picture = new InsertPictureMessage();
            // The message body is the JSON of Parameters, with the path made absolute first.
            picture.FromBinary(JsonUtility.Serialize(new Parameters { Paras = new[] { Path.GetFullPath(args[0]) } }));
            companion.SendMessage(picture);

            // The wait returns after 3000 ms even if nothing arrived, and routed then stays false.
            done.Wait(3000);
            if (!routed) Console.WriteLine("nothing routed (is the file there?)");
            companion.Close();
            board.Close();
            server.Close();
            return routed ? 0 : 1;
        }

        /// <summary>The body of a parameters message, as Sytazo.EasiNote.Pipe's ParametersMessage reads it.</summary>
        [DataContract]
        private sealed class Parameters
        {
            [DataMember(Name = "Paras")]
            public string[] Paras;
        }

        /// <summary>
        /// The client is initialized, connected and started before the handshake is sent, and the
        /// handshake names the client to the server.
        /// </summary>
        private static ActionMessageClient Connect(int port, string appName)
        {
            var client = new ActionMessageClient();
            client.Init();
            client.Connect("127.0.0.1", port);
            client.Start();
            client.SendMessage(new AppHandshakeMessage { AppName = appName });
            return client;
        }
    }
}
