/*
 * Tests the message protocol. MessageLoader finds message types in an assembly, and
 * BasicMessageParser converts a message to data (its Message number, then a JSON body) and back.
 * MessageReader cuts a byte stream into length-prefixed frames, and the last test runs a client
 * and server over loopback TCP.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Xunit;

namespace Sytazo.Pipe.Protocol.Tests
{
    /// <summary>
    /// The frame test reads this 7 from the four bytes after the length prefix.
    /// </summary>
    [Message(7)]
    [DataContract]
    public class NoteMessage : JsonBodyMessage
    {
        [DataMember]
        public string Text { get; set; }
    }

    public class ProtocolTests
    {
        private static MessageLoader NewLoader()
        {
            var loader = new MessageLoader();
            loader.Load(typeof(NoteMessage).Assembly);
            return loader;
        }

        private static IMessageParser NewParser()
        {
            var parser = new BasicMessageParser();
            parser.SetLoader(NewLoader());
            return parser;
        }

        private static byte[] Frame(IMessageParser parser, string text)
        {
            // AppendWithLength puts a four-byte length in front of the data, counting the data but
            // not the length itself.
            var builder = new BytesBuilder();
            builder.AppendWithLength(parser.ParseData(new NoteMessage { Text = text }));
            return builder.ToBytes();
        }

        [Fact]
        public void FramesSurviveASplitAndSkipTheHeartbeat()
        {
            var parser = NewParser();
            var first = Frame(parser, "hello");
            var second = Frame(parser, "world");
            Assert.Equal(first.Length - 4, BitConverter.ToInt32(first, 0));
            Assert.Equal(7, BitConverter.ToInt32(first, 4));

            // A leading zero length is a heartbeat frame with no data, and the reader has to skip
            // it rather than return it.
            var stream = BitConverter.GetBytes(0).Concat(first).Concat(second).ToArray();
            // The cut falls 6 bytes into the second frame, past its 4-byte length, so only the
            // first frame is whole. The reader has to keep the partial rest until the next chunk
            // completes it.
            var cut = 4 + first.Length + 6;
            var reader = new MessageReader();
            var entities = reader.Read(stream.Take(cut).ToArray());
            Assert.Single(entities);
            entities = entities.Concat(reader.Read(stream.Skip(cut).ToArray())).ToList();

            var texts = entities.Select(e => ((NoteMessage)parser.ParseMessage(e.MessageData)).Text);
            Assert.Equal(new[] { "hello", "world" }, texts);
            // The number 99 belongs to no loaded type, and UnmarkedMessage has no Message
            // attribute, so neither one converts.
            Assert.Null(parser.ParseMessage(BitConverter.GetBytes(99)));
            Assert.False(parser.TryParseData(new UnmarkedMessage(), out _));
        }

        private class UnmarkedMessage : JsonBodyMessage { }

        [Fact]
        public void AChunkEndingInsideTheNextLengthKeepsTheStream()
        {
            var parser = NewParser();
            var stream = Frame(parser, "hello").Concat(Frame(parser, "world")).ToArray();
            // This cut splits the second frame's length prefix itself, after 2 of its 4 bytes.
            var cut = Frame(parser, "hello").Length + 2;
            var reader = new MessageReader();
            var entities = reader.Read(stream.Take(cut).ToArray()).Concat(reader.Read(stream.Skip(cut).ToArray()));

            var texts = entities.Select(e => ((NoteMessage)parser.ParseMessage(e.MessageData)).Text);
            Assert.Equal(new[] { "hello", "world" }, texts);
        }

        [Fact]
        public void ABodyThatDoesNotDecodeGivesNoMessage()
        {
            // The number 7 is followed by a cut-off JSON body, so the type is known but the body
            // does not decode.
            var data = BitConverter.GetBytes(7).Concat(System.Text.Encoding.UTF8.GetBytes("{\"Text\":")).ToArray();
            Assert.Null(NewParser().ParseMessage(data));
            Assert.False(NewParser().TryParseMessage(data, out _));
        }

        [Fact]
        public void ClientAndServerExchangeMessagesAndAGoneClientIsDropped()
        {
            // Binding to port 0 lets the system pick a free port, which the server takes once the
            // probe has stopped.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new BasicMessageServer<BasicMessageSession>(port, 10, NewParser())
            {
                IsHostingSession = true,
                IsHeartbeat = true,
                HeartbeatInterval = 100,
            };
            // The server replies only to the session the message came from, matched by session id.
            server.MessageReceived += (s, e) => server.DistributeMessage(
                new NoteMessage { Text = "re: " + ((NoteMessage)e.Message).Text },
                session => session.SessionId == e.Session.SessionId);
            var disconnected = new BlockingCollection<string>();
            server.SessionDisconnected += (s, e) => disconnected.Add(e.Session.SessionId);
            server.Start();

            var replies = new BlockingCollection<string>();
            var client = new BasicMessageClient();
            client.Init(NewLoader(), new BasicMessageParser());
            client.Register<NoteMessage>((s, e) => replies.Add(e.Message.Text));
            Assert.True(client.Connect("127.0.0.1", port));
            client.Start();
            Assert.True(client.SendMessage(new NoteMessage { Text = "ping" }));

            Assert.True(replies.TryTake(out var reply, 5000));
            Assert.Equal("re: ping", reply);
            // After the reply the server holds exactly one session, and the disconnect event must
            // report that session's id.
            var sessionId = server.GetSessions().Single().SessionId;

            client.Close();
            Assert.True(disconnected.TryTake(out var gone, 5000));
            Assert.Equal(sessionId, gone);
            // the server raises SessionDisconnected before it drops the session
            Assert.True(System.Threading.SpinWait.SpinUntil(() => !server.GetSessions().Any(), 5000));
            server.IsHeartbeat = false;
            server.Close();
        }
    }
}
