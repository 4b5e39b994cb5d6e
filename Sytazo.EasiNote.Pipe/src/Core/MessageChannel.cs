/*
 * Accepts socket sessions through the listener, wraps each in a new TSession that decodes incoming
 * data with the shared parser, and raises OnChannelMessageReceived for every parsed message. When
 * IsHostingSession is set, accepted sessions are kept in a dictionary keyed by SessionId.
 * DistributeMessage filters that dictionary to fan out messages, and the optional heartbeat loop
 * probes it. The heartbeat runs on its own task, sends a small payload to each stored session
 * every HeartbeatInterval milliseconds, and disconnects those whose send fails. Set IsHeartbeat
 * and IsHostingSession before Start, because Start reads IsHeartbeat only once and sessions are
 * stored only as they are accepted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace Sytazo.EasiNote.Pipe.Core
{
    public class MessageChannel<TSession> where TSession : MessageSession, new()
    {
        public event EventHandler<ChannelMessageReceivedEventArgs> OnChannelMessageReceived;

        public event EventHandler<ChannelSessionDisconnectedEventArgs<TSession>> OnChannelSessionDisconnected;

        private readonly ISocketListener _socketListener;

        private readonly IMessageParser _messageParser;

        private Task _heartbeatTask;

        private CancellationTokenSource _heartbeatCts;

        private const bool DefaultIsHeartbeat = false;

        /// <summary>
        /// The interval is in milliseconds because DoHeartbeat passes it to Thread.Sleep, so 5000
        /// gives one probe round about every five seconds plus the time the sends take.
        /// </summary>
        private const int DefaultHeartbeatInterval = 5000;

        /// <summary>
        /// Filled by HandleSessionAccepted when IsHostingSession is true, or by callers through
        /// AddSession and AddOrUpdateSession.
        /// </summary>
        private readonly ConcurrentDictionary<string, TSession> _sessionDicts;

        public string Name { get; private set; }

        public bool IsHostingSession;

        public bool IsHeartbeat { get; set; }

        public int HeartbeatInterval { get; set; }

        public MessageChannel(string name, ISocketListener socketListener, IMessageParser messageParser)
        {
            Name = name;
            IsHeartbeat = DefaultIsHeartbeat;
            HeartbeatInterval = DefaultHeartbeatInterval;
            _socketListener = socketListener;
            _messageParser = messageParser;
            _sessionDicts = new ConcurrentDictionary<string, TSession>();
        }

        public void Start()
        {
            // Removing before adding stops a repeated Start from subscribing twice, which would
            // wrap each accepted socket in two sessions.
            _socketListener.OnSessionAccepted -= HandleSessionAccepted;
            _socketListener.OnSessionAccepted += HandleSessionAccepted;
            _socketListener.Start();

            // Only one heartbeat task exists at a time; Close resets the field to null so a later
            // Start can create another.
            if (IsHeartbeat && _heartbeatTask == null)
            {
                _heartbeatCts = new CancellationTokenSource();
                _heartbeatTask = new Task(DoHeartbeat);
                _heartbeatTask.Start();
            }
        }

        public void Close()
        {
            // The loop sees cancellation only at its next check, after the current Thread.Sleep.
            // Task.Dispose throws InvalidOperationException for an unfinished task, and that
            // exception is swallowed so the listener is still closed.
            _heartbeatCts?.Cancel();
            try
            {
                _heartbeatTask?.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                _heartbeatTask = null;
                _socketListener.Close();
            }
        }

        public void AddSession(TSession session)
        {
            // TryAdd keeps any existing entry with the same SessionId, so a duplicate id is
            // ignored here.
            _sessionDicts.TryAdd(session.SessionId, session);
        }

        public void AddOrUpdateSession(TSession session)
        {
            TSession existing;
            // A different object stored under the same id is closed and removed before the new one
            // is added. When the same object is already stored, TryAdd then does nothing.
            if (_sessionDicts.TryGetValue(session.SessionId, out existing) && !ReferenceEquals(existing, session))
            {
                RemoveSession(session.SessionId);
            }

            _sessionDicts.TryAdd(session.SessionId, session);
        }

        /// <summary>
        /// Removes by id and closes the removed session; an unknown id leaves session null, so
        /// nothing is closed.
        /// </summary>
        public void RemoveSession(string sessionId)
        {
            TSession session;
            _sessionDicts.TryRemove(sessionId, out session);
            session?.Close();
        }

        /// <summary>
        /// Unlike the id overload, this only drops the entry and does not close the session.
        /// </summary>
        public void RemoveSession(TSession session)
        {
            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        public void DistributeMessage(IMessage message, Func<TSession, bool> condition)
        {
            // The condition runs lazily while the foreach walks the dictionary, once for each
            // stored session.
            IEnumerable<KeyValuePair<string, TSession>> conditionalSessions = _sessionDicts.Where(session => condition(session.Value));
            foreach (KeyValuePair<string, TSession> session in conditionalSessions)
            {
                session.Value.TrySend(message);
            }
        }

        #region Event Handler

        private void HandleSessionAccepted(object sender, SocketChannelSessionAcceptedEventArgs e)
        {
            ISocketSession session = e.Session;
            TSession messageSession = new TSession();
            messageSession.SetSession(session);
            messageSession.Received += (oo, ee) =>
                                           {
                                               HandleMessage(messageSession, ee.Message);
                                           };
            // The handler, the connected flag and the parser are all set before StartReceive, so
            // they are in place once receiving begins.
            messageSession.IsConnected = true;
            messageSession.SetParser(_messageParser);
            messageSession.StartReceive();

            // 是否自动托管 Hold 住 Session
            if (IsHostingSession)
            {
                AddSession(messageSession);
            }
        }

        private void HandleMessage(TSession sender, IMessage message)
        {
            OnChannelMessageReceived?.Invoke(this, new ChannelMessageReceivedEventArgs(sender, message));
        }

        private void HandleSessionDisconnected(TSession session)
        {
            // Subscribers are notified before the session is closed and dropped, so they still
            // find it in the channel.
            OnChannelSessionDisconnected?.Invoke(this, new ChannelSessionDisconnectedEventArgs<TSession>(session, this));
            session.Close();
            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        #endregion

        private static void HandleError(Exception ex)
        {
            Log.Error(ex);
        }

        private void DoHeartbeat()
        {
            // Reused across rounds and cleared at the start of each one.
            IList<TSession> errorSessions = new List<TSession>();
            CancellationToken token = _heartbeatCts.Token;

            // Clearing IsHeartbeat also ends the loop, but only at the start of the next round.
            while (IsHeartbeat && !token.IsCancellationRequested)
            {
                try
                {
                    errorSessions.Clear();

                    // Each stored session gets a synchronous send of four zero bytes, which is an
                    // Int32 zero; any session whose send returns false counts as dead.
                    IEnumerable<KeyValuePair<string, TSession>> errors = _sessionDicts.Where(session => !session.Value.TrySendDataSync(BitConverter.GetBytes(0)));
                    foreach (KeyValuePair<string, TSession> error in errors)
                    {
                        error.Value.SessionId = error.Key;
                        errorSessions.Add(error.Value);
                    }
                    // Disconnecting in a second pass keeps removal out of the enumeration that
                    // probes the sessions.
                    foreach (TSession errorSession in errorSessions)
                    {
                        HandleSessionDisconnected(errorSession);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
                finally
                {
                    Thread.Sleep(HeartbeatInterval);
                }
            }
        }
    }
}
