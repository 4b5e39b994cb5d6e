/*
 * Accepts socket connections, wraps each one in a new TSession bound to the shared parser, and
 * raises MessageReceived for every message any session decodes. Sessions are stored by SessionId
 * in a concurrent dictionary only when IsHostingSession is set, and the add, remove and distribute
 * methods all work on that dictionary. If IsHeartbeat is true at Start, a background task sends a
 * four-byte zero probe to every stored session each HeartbeatInterval milliseconds and treats
 * failed sends as disconnects. Close stops that loop by clearing the task reference and then stops
 * the listener.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Pipe.Socket;

namespace Sytazo.Pipe.Protocol
{
    public class BasicMessageServer<TSession> where TSession : BasicMessageSession, new()
    {
        private const bool DefaultIsHeartbeat = false;
        private const int DefaultHeartbeatInterval = 5 * 1000;

        /// <summary>
        /// Accepted sessions enter the dictionary only when this is true, so the heartbeat and
        /// DistributeMessage see hosted sessions only.
        /// </summary>
        public bool IsHostingSession;

        public event EventHandler<SessionMessageReceivedEventArgs> MessageReceived;
        public event EventHandler<SessionDisconnectedEventArgs> SessionDisconnected;

        private readonly ConcurrentDictionary<string, TSession> _sessionDicts;
        private readonly ISocketListener _socketListener;
        private readonly IMessageParser _messageParser;

        private Task _heartbeatTask;

        public bool IsHeartbeat { get; set; }

        public int HeartbeatInterval { get; set; }

        public BasicMessageServer(int port, int backlog, IMessageParser messageParser)
        {
            IsHeartbeat = DefaultIsHeartbeat;
            HeartbeatInterval = DefaultHeartbeatInterval;
            _messageParser = messageParser;
            _socketListener = new AsyncSocketListener(port, backlog);
            _sessionDicts = new ConcurrentDictionary<string, TSession>();
        }

        public void Start()
        {
            // Removing before adding keeps a repeated Start from attaching the handler twice.
            _socketListener.OnSessionAccepted -= HandleSessionAccepted;
            _socketListener.OnSessionAccepted += HandleSessionAccepted;
            _socketListener.Start();

            // The heartbeat task is created once; setting IsHeartbeat after Start does not start
            // it.
            if (!IsHeartbeat || _heartbeatTask != null) return;
            _heartbeatTask = new Task(DoHeartbeat);
            _heartbeatTask.Start();
        }

        public void Close()
        {
            // The loop compares the task reference's Id with its own, so clearing it makes the
            // loop exit after its current sleep; a later Start creates a new task and the old one
            // stops.
            _heartbeatTask = null;
            _socketListener.Close();
        }

        public void AddSession(TSession session)
        {
            // TryAdd leaves an existing entry with the same id in place.
            _sessionDicts.TryAdd(session.SessionId, session);
        }

        public void AddOrUpdateSession(TSession session)
        {
            // A different object under the same id is removed and closed through
            // RemoveSession(string) before the new one is added; the same object is left
            // untouched.
            if (_sessionDicts.TryGetValue(session.SessionId, out var existing) && !ReferenceEquals(existing, session))
            {
                RemoveSession(session.SessionId);
            }

            _sessionDicts.TryAdd(session.SessionId, session);
        }

        public void RemoveSession(string sessionId)
        {
            // A missing id gives a null session and the Close call is skipped.
            _sessionDicts.TryRemove(sessionId, out var session);
            ((BasicMessageClient)session)?.Close();
        }

        public void RemoveSession(TSession session)
        {
            // Unlike the string overload, this removes the entry without closing it.
            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        public IEnumerable<TSession> GetSessions()
        {
            // ToList returns a snapshot, so callers can enumerate it while sessions change.
            return _sessionDicts.Select(x => x.Value).ToList();
        }

        public void DistributeMessage(IMessage message, Func<TSession, bool> condition)
        {
            // The condition is evaluated for each stored session, and the send result is ignored.
            foreach (var session in _sessionDicts.Where(session => condition.Invoke(session.Value)))
            {
                session.Value.MessageClient.TrySend(message);
            }
        }

        private void HandleSessionAccepted(object sender, SocketChannelSessionAcceptedEventArgs e)
        {
            var session = e.Session;
            var messageSession = new TSession();
            messageSession.SetSession(session);
            // The lambda captures this session so the event reports which session the message came
            // from.
            messageSession.MessageClient.Received += (oo, ee) => HandleMessage(messageSession,ee.Message);
            messageSession.MessageClient.IsConnected = true;
            messageSession.MessageClient.SetParser(_messageParser);
            messageSession.MessageClient.StartReceive();

            if (IsHostingSession)
            {
                AddSession(messageSession);
            }
        }

        private void HandleMessage(TSession sender, IMessage message)
        {
            MessageReceived?.Invoke(this, new SessionMessageReceivedEventArgs(sender, message));
        }

        private void DoHeartbeat()
        {
            // The list is reused and cleared on each round.
            IList<TSession> expiredSessions = new List<TSession>();

            while (IsHeartbeat && _heartbeatTask?.Id == Task.CurrentId)
            {
                try
                {
                    expiredSessions.Clear();
                    // Where is lazy, so each probe is sent while the foreach enumerates; failing
                    // sessions are collected first and handled afterwards.
                    var sessions = _sessionDicts.Where(session =>
                        !session.Value.MessageClient.TrySendDataSync(BitConverter.GetBytes(0)));
                    foreach (var session in sessions)
                    {
                        // The session's id is synced with its dictionary key so the TryRemove in
                        // HandleSessionDisconnected finds the entry.
                        session.Value.SessionId = session.Key;
                        expiredSessions.Add(session.Value);
                    }

                    foreach (var session in expiredSessions)
                    {
                        HandleSessionDisconnected(session);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions go to HandleError and the loop keeps running.
                    HandleError(ex);
                }
                finally
                {
                    // The sleep runs after every round, including rounds that threw.
                    Thread.Sleep(HeartbeatInterval);
                }
            }
        }

        private void HandleSessionDisconnected(TSession session)
        {
            // The event is raised before the session is closed and removed from the dictionary.
            SessionDisconnected?.Invoke(this, new SessionDisconnectedEventArgs(session));

            session.Close();

            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        private static void HandleError(Exception ex)
        {
        }
    }
}
