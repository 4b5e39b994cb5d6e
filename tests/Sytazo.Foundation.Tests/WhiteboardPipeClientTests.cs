/*
 * Runs WhiteboardPipeClient against a real MessageServer on a free loopback port, with callbacks
 * that record each action as text in a blocking collection. A companion client sends picture and
 * slide messages through the hub, and the test checks the hub's response codes and that the board
 * carries out the matching actions in order. Join and Activate make the board a routing target,
 * and Leave removes it, after which the hub answers the companion with "0".
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Sytazo.EasiNote.Business.Services;
using Sytazo.EasiNote.Pipe;
using Sytazo.EasiNote.Pipe.Messages;
using Xunit;

namespace Sytazo.Foundation.Tests
{
    /// <summary>
    /// The board joins a real hub on loopback; a companion program sends it what the hub routes to a whiteboard.
    /// </summary>
    public class WhiteboardPipeClientTests : IDisposable
    {
        private readonly int _port;
        private readonly MessageServer _server;
        private readonly string _picture = Path.GetTempFileName();

        public WhiteboardPipeClientTests()
        {
            // Port 0 lets the OS choose a free port, which is released before the server binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new MessageServer(_port);
            _server.Start();
        }

        public void Dispose() => _server.Close();

        [Fact]
        public void TheActiveBoardCarriesOutWhatTheHubRoutesToIt()
        {
            var done = new BlockingCollection<string>();
            // The four callbacks handle picture, video, previous and next, and each records what
            // it was called with.
            var board = new WhiteboardPipeClient(path => done.Add("picture " + path), path => done.Add("video " + path),
                () => done.Add("previous"), () => done.Add("next"));
            Assert.True(board.Join("127.0.0.1", _port));
            board.Activate();

            var companion = new ActionMessageClient();
            var codes = new BlockingCollection<string>();
            companion.Init();
            companion.Register<ResponseMessage>((s, e) => codes.Add(e.Message.Code));
            Assert.True(companion.Connect("127.0.0.1", _port));
            companion.Start();
            companion.SendMessage(new AppHandshakeMessage { AppName = "VelsatecLink" });

            // The board's join and leave come over another connection than the companion's messages: the companion
            // asks for the next slide until the hub answers as it does once it has seen them.
            string AskUntil(string expected)
            {
                var answer = "";
                // Up to 50 tries, 100 ms apart after the first: 49 waits of 100 ms, about 4.9
                // seconds, for the hub to catch up.
                for (var i = 0; i < 50 && answer != expected; i++)
                {
                    System.Threading.Thread.Sleep(i == 0 ? 0 : 100);
                    companion.SendMessage(new NextSlideMessage());
                    Assert.True(codes.TryTake(out answer, 5000));
                }
                return answer;
            }
            Assert.Equal("1", AskUntil("1"));
            // Only the attempt answered with 1 is expected to have reached the board, so its first
            // recorded action is next.
            Assert.True(done.TryTake(out var first, 5000));
            Assert.Equal("next", first);

            var picture = new InsertPictureMessage();
            // The picture message is read from JSON holding the temp file path, with backslashes
            // doubled to keep the JSON valid.
            picture.FromBinary(Encoding.UTF8.GetBytes("{\"Paras\":[\"" + _picture.Replace("\\", "\\\\") + "\"]}"));
            foreach (var message in new Sytazo.Pipe.Protocol.IMessage[] { picture, new NextSlideMessage(), new PreviousSlideMessage() })
            {
                companion.SendMessage(message);
                // Each message must be answered with 1 before the next one is sent.
                Assert.True(codes.TryTake(out var code, 5000));
                Assert.Equal("1", code);
            }

            // The board must carry out the actions in the order the companion sent them.
            foreach (var expected in new[] { "picture " + _picture, "next", "previous" })
            {
                Assert.True(done.TryTake(out var action, 5000));
                Assert.Equal(expected, action);
            }

            board.Leave();
            // After Leave the companion retries until the hub answers 0, showing that it no longer
            // routes to the board.
            Assert.Equal("0", AskUntil("0"));
        }
    }
}
