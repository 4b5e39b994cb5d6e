/*
 * Starts a MessageServer on a free loopback port for each test and connects App clients that
 * identify themselves with a handshake. The tests check where the hub routes an
 * InsertPictureMessage from a companion program: to the active whiteboard, else to the one that
 * joined last, else nowhere, which the sender learns from code "0". The hub handles each
 * connection's messages in order, so App.Sync makes sure a change such as activation has taken
 * effect before the next step.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Sytazo.EasiNote.Pipe.Messages;
using Xunit;

namespace Sytazo.EasiNote.Pipe.Tests
{
    public class MessageServerTests : IDisposable
    {
        private readonly int _port;
        private readonly MessageServer _server;
        private readonly string _picture = Path.GetTempFileName();

        public MessageServerTests()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so the server
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new MessageServer(_port);
            _server.Start();
        }

        /// <summary>
        /// Closing the server after each test frees the port for the next one.
        /// </summary>
        public void Dispose() => _server.Close();

        /// <summary>A client of the hub that records the responses and pictures it is sent.</summary>
        private class App
        {
            public readonly ActionMessageClient Client = new ActionMessageClient();
            /// <summary>
            /// Blocking collections let the test wait, with a timeout, for what the registered
            /// handlers receive.
            /// </summary>
            public readonly BlockingCollection<string> Codes = new BlockingCollection<string>();
            public readonly BlockingCollection<string> Pictures = new BlockingCollection<string>();

            public App(int port, string appName)
            {
                Client.Init();
                Client.Register<ResponseMessage>((s, e) => Codes.Add(e.Message.Code));
                Client.Register<InsertPictureMessage>((s, e) => Pictures.Add(e.Message.FilePath));
                Assert.True(Client.Connect("127.0.0.1", port));
                Client.Start();
                Client.SendMessage(new AppHandshakeMessage { AppName = appName });
            }

            public string Send(Sytazo.Pipe.Protocol.IMessage message)
            {
                Client.SendMessage(message);
                // Takes the next response code and waits at most 5 seconds; a late or missing
                // answer fails the test.
                Assert.True(Codes.TryTake(out var code, 5000));
                return code;
            }

            // The hub handles one connection's messages in order: the answer to a request means all before it are handled.
            public void Sync() => Assert.Equal("1", Send(new RequestMessage()));
        }

        private InsertPictureMessage Picture()
        {
            var message = new InsertPictureMessage();
            // The message is read from JSON whose Paras array holds the temp file path;
            // backslashes are doubled to keep the JSON valid.
            message.FromBinary(Encoding.UTF8.GetBytes("{\"Paras\":[\"" + _picture.Replace("\\", "\\\\") + "\"]}"));
            return message;
        }

        [Fact]
        public void PictureGoesToTheActiveWhiteboardElseToTheLatestStarted()
        {
            var first = new App(_port, "EasiNote");
            // Each board is synced after joining, so second is certainly the one that joined
            // later.
            first.Sync();
            var second = new App(_port, "EasiNote");
            second.Sync();
            first.Client.SendMessage(new AppActivateMessage());
            first.Sync();
            var companion = new App(_port, "VelsatecLink");

            Assert.Equal("1", companion.Send(Picture()));
            // first is active, so it gets the path even though second joined later.
            Assert.True(first.Pictures.TryTake(out var path, 5000));
            Assert.Equal(_picture, path);

            first.Client.SendMessage(new AppDeactivateMessage());
            first.Sync();
            Assert.Equal("1", companion.Send(Picture()));
            // After the deactivation no board is active, so the latest joined, second, gets the
            // picture and first gets nothing more.
            Assert.True(second.Pictures.TryTake(out path, 5000));
            Assert.Empty(first.Pictures);
        }

        [Fact]
        public void WithNoWhiteboardTheSenderGetsCodeZero()
        {
            var companion = new App(_port, "VelsatecLink");
            // No whiteboard has joined yet, so the hub answers 0.
            Assert.Equal("0", companion.Send(Picture()));

            var board = new App(_port, "EasiNote");
            board.Sync();
            board.Client.SendMessage(new AppExitMessage());
            // After AppExitMessage the hub answers a request from that same connection with 0, and
            // the picture again finds no target.
            Assert.Equal("0", board.Send(new RequestMessage()));
            Assert.Equal("0", companion.Send(Picture()));
        }
    }
}
