using System;
using System.IO;
using System.Text;
using System.Threading;
using Sytazo.EasiNote.Pipe;
using Sytazo.EasiNote.Pipe.Messages;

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
            board.Register<InsertPictureMessage>((s, e) => { Console.WriteLine("whiteboard got InsertPicture " + e.Message.FilePath); done.Set(); });
            Thread.Sleep(300);

            var companion = Connect(port, "VelsatecLink");
            companion.Register<ResponseMessage>((s, e) => { Console.WriteLine("companion got Response Code " + e.Message.Code); if (e.Message.Code != "1") done.Set(); });
            var picture = new InsertPictureMessage();
            picture.FromBinary(Encoding.UTF8.GetBytes("{\"Paras\":[\"" + Path.GetFullPath(args[0]).Replace("\\", "\\\\") + "\"]}"));
            companion.SendMessage(picture);

            if (!done.Wait(3000)) Console.WriteLine("nothing routed (is the file there?)");
            companion.Close();
            board.Close();
            server.Close();
            return 0;
        }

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
