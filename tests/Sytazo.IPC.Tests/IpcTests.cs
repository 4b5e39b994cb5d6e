/*
 * Exercises the IPC server and client services end to end in one process. Each test gets a fresh
 * server on a free loopback port and connects its clients through a helper that waits until the
 * server lists them. What processors, inspectors, responders and error events see is collected in
 * blocking collections. Those collections are read with a ten-second limit, so a lost message
 * fails the test instead of hanging it. The tests cover notify, broadcast, requests in both
 * directions, unanswered and failing requests, and how the client list and state follow connect
 * and stop.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IPC.Framework;
using Sytazo.IPC.Network;
using Xunit;

namespace Sytazo.IPC.Tests
{
    /// <summary>
    /// A server and its clients in this process over net.tcp on localhost. Clients are left open: on Mono a client's
    /// Close waits a minute for the end of its session, and the server's Stop aborts them. A client starts only once
    /// the one before it is listed: Mono's host keeps its per-session service instances in a dictionary without a
    /// lock, so two sessions opening at once can lose one of the two Connects.
    /// </summary>
    public sealed class IpcTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait in these tests: for a client to appear in the server's list,
        /// and for an item to arrive in a collection.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test has its own server
        /// and its own address.
        /// </summary>
        readonly ServerService _server = new ServerService();
        readonly Uri _address;

        public IpcTests()
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once so that the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _address = new Uri($"net.tcp://localhost:{port}/ipc");
            // The server is already running when a test body starts, so tests only register
            // handlers and connect clients.
            _server.Start(_address, new NetTcpBinding());
        }

        /// <summary>
        /// xUnit calls this after each test, even when an assertion failed, so every server is
        /// stopped.
        /// </summary>
        public void Dispose() => _server.Stop();

        ClientService Connect(string id) => Connect(new ClientService(id));

        /// <summary>
        /// Starts the client, then spins until the server's client list holds the client's source
        /// id. If that doesn't happen within Wait, the test fails. Tests connect their clients one
        /// after another through this method.
        /// </summary>
        ClientService Connect(ClientService client)
        {
            client.Start(_address, new NetTcpBinding());
            Assert.True(SpinWait.SpinUntil(() => _server.ClientIDs.Contains(client.MessageFactory.SourceId), Wait));
            return client;
        }

        /// <summary>
        /// BlockingCollection defaults to a FIFO queue, so items come out in arrival order. The
        /// ordered assertions on inspected ids rely on this.
        /// </summary>
        static T Take<T>(BlockingCollection<T> received)
        {
            Assert.True(received.TryTake(out var item, Wait), "nothing arrived");
            return item;
        }

        [Fact]
        public void NotifyReachesTheServerProcessorAndItsInspector()
        {
            var processed = new BlockingCollection<Message>();
            var inspected = new BlockingCollection<string>();
            _server.RegisterProcessor("greet", processed.Add);
            // The inspector records the id of every message it sees, including the built-in
            // Connect that the client sends on start.
            _server.RegisterInspector("all", m => inspected.Add(m.Header.Id));
            var client = Connect("a");

            // The send is not awaited; the test waits on the processor's collection instead.
            client.SendAsync(client.MessageFactory.GetNotifyServer("greet", "hello"));

            var message = Take(processed);
            Assert.Equal("hello", message.Content);
            Assert.Equal("a", message.Header.SourceId);
            // Connect is inspected before the notify, because Connect already completed before
            // SendAsync was called.
            Assert.Equal(BuildinMessageId.Connect, Take(inspected));
            Assert.Equal("greet", Take(inspected));
        }

        [Fact]
        public void RequestsGetTheirResponsesBothWays()
        {
            // The responder repeats the content: a request with "ab" gets the response "abab".
            _server.RegisterResponder("double", m => _server.MessageFactory.GetRespond(m, m.Content + m.Content));
            var client = Connect("a");
            client.RegisterResponder("name", m => client.MessageFactory.GetRespond(m, "client a"));
            var responses = new BlockingCollection<Message>();

            var request = client.MessageFactory.GetRequestServer("double", "ab");
            client.RequestAsync(request, responses.Add);
            var response = Take(responses);
            Assert.Equal("abab", response.Content);
            Assert.Equal(MessageType.Respond, response.Header.Type);
            Assert.Equal(request.Header.SerialNumber, response.Header.SerialNumber);

            // The server addresses the client by "a", the same id the server listed when the
            // client connected.
            _server.RequestAsync(_server.MessageFactory.GetRequest("a", "name"), responses.Add);
            Assert.Equal("client a", Take(responses).Content);
        }

        [Fact]
        public void RequestWithoutResponderGetsAnEmptyResponse()
        {
            var client = Connect("a");
            var responses = new BlockingCollection<Message>();

            // No responder is registered on the server for "nobody", yet a response still comes
            // back.
            client.RequestAsync(client.MessageFactory.GetRequestServer("nobody"), responses.Add);

            var response = Take(responses);
            // That response has empty content, keeps the request's id and names the server as its
            // source.
            Assert.Equal("", response.Content);
            Assert.Equal("nobody", response.Header.Id);
            Assert.Equal(BuildinTargetId.Server, response.Header.SourceId);
        }

        [Fact]
        public void AResponderThatThrowsIsReportedAndNotAnsweredAsIfItSucceeded()
        {
            var errors = new BlockingCollection<ErrorEventArgs>();
            _server.ErrorOccurred += (s, e) => errors.Add(e);
            // The responder throws. The server reports this through ErrorOccurred with
            // ProcessorError and the failing message.
            _server.RegisterResponder("fail", m => throw new InvalidOperationException("no answer"));
            var client = Connect("a");
            var responses = new BlockingCollection<Message>();

            client.RequestAsync(client.MessageFactory.GetRequestServer("fail"), responses.Add);

            var error = Take(errors);
            Assert.Equal(ErrorType.ProcessorError, error.ErrorType);
            Assert.Equal("no answer", error.Exception.Message);
            Assert.Equal("fail", error.Message.Header.Id);
            // A one-second wait for a response that must not come. It is kept shorter than Wait so
            // the test stays quick.
            Assert.False(responses.TryTake(out _, TimeSpan.FromSeconds(1)));
        }

        [Fact]
        public void BroadcastReachesEveryClientAndNotifyOnlyItsTarget()
        {
            var a = Connect("a");
            var b = Connect("b");
            var toA = new BlockingCollection<Message>();
            var toB = new BlockingCollection<Message>();
            var toServer = new BlockingCollection<Message>();
            a.RegisterProcessor("news", toA.Add);
            b.RegisterProcessor("news", toB.Add);
            a.RegisterProcessor("private", toA.Add);
            b.RegisterProcessor("private", toB.Add);
            _server.RegisterProcessor("news", toServer.Add);

            // A notify to "b" reaches only b, although a also has a processor for "private".
            a.SendAsync(a.MessageFactory.GetNotify("b", "private", "for b"));
            Assert.Equal("for b", Take(toB).Content);

            // The broadcast reaches the server's processor and every client, the sender a
            // included.
            a.SendAsync(a.MessageFactory.GetBroadcast("news", "for all"));
            Assert.Equal("for all", Take(toServer).Content);
            Assert.Equal("for all", Take(toA).Content);
            Assert.Equal("for all", Take(toB).Content);
            // One take each leaves nothing behind: a never got the private notify, and neither
            // client got the broadcast twice.
            Assert.Equal(0, toA.Count + toB.Count);
        }

        [Fact]
        public void ClientListAndStateFollowConnectAndStop()
        {
            var disconnected = new BlockingCollection<string>();
            _server.RegisterProcessor(BuildinMessageId.Disconnect, m => disconnected.Add(m.Content));
            var a = new ClientService("a");
            // A client that has not been started is in state None, and sending from it throws
            // CommunicationException.
            Assert.Equal(ServiceState.None, a.State);
            Assert.Throws<CommunicationException>(() => a.SendAsync(a.MessageFactory.GetNotifyServer("early")));
            Connect(a);
            var b = Connect("b");
            Assert.Equal(ServiceState.Opened, a.State);
            Assert.Equal(2, _server.ClientIDs.Count);
            // RequestAsync refuses a notify message with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => b.RequestAsync(b.MessageFactory.GetNotifyServer("not a request"), m => { }));

            // Stop runs on another thread so the test doesn't wait for it. The test waits instead
            // for the Disconnect message, whose content is the id of the client that left.
            Task.Run(() => a.Stop());

            Assert.Equal("a", Take(disconnected));
            // After a leaves, only b is listed.
            Assert.Equal(new[] { "b" }, _server.ClientIDs);
        }
    }
}
