/*
 * Hosts the single action channel, a socket listener on the given port whose sessions decode
 * messages with a parser loaded from this assembly. Each received message is matched to a handler
 * found among this assembly's types. That handler's Handle method is then called with the message,
 * the sending session, this server and the channel. ActionContext holds the state those handlers
 * share, and Start and Close simply start and close the channel.
 */
using System;
using System.Reflection;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace Sytazo.EasiNote.Pipe
{
    public class MessageServer
    {
        #region Channel & Loader

        private const string ActionName = "Action";
        private const int ActionPort = 3123;
        /// <summary>
        /// This interval is set on the channel, but heartbeating is turned off in InitActionServer,
        /// so it only matters if IsHeartbeat is set to true before Start.
        /// </summary>
        private const int ActionHeartbeatInterval = 6000;
        private const int ActionBacklog = 9999;

        public MessageChannel<ActionMessageSession> ActionChannel { get; private set; }
        public IMessageHandlerLoader ActionHandlerLoader { get; private set; }

        #endregion

        internal ActionServerContext ActionContext { get; set; }

        public MessageServer(int port = ActionPort)
        {
            InitHanlderLoader();
            InitActionServer(port);
        }

        private void InitHanlderLoader()
        {
            ActionHandlerLoader = new MessageHandlerLoader<IChannelMessageHandler, ActionMessageSession>();
            ActionHandlerLoader.TryLoad(Assembly.GetExecutingAssembly().GetTypes());
        }

        private void InitActionServer(int port)
        {
            // 初始化 Context
            ActionContext = new ActionServerContext();

            // 初始化 Loader
            IMessageLoader loader = new MessageLoader();
            loader.TryLoad(Assembly.GetExecutingAssembly());
            IMessageParser parser = new BasicMessageParser();
            parser.SetLoader(loader);

            // IsHostingSession keeps every accepted session in the channel, and the base handler's
            // DistributeMessage needs that to reach the target app.
            ActionChannel = new MessageChannel<ActionMessageSession>(ActionName,
                                                                         new AsyncSocketListener(port, ActionBacklog), parser)
            {
                IsHostingSession = true,
                IsHeartbeat = false,
                HeartbeatInterval = ActionHeartbeatInterval
            };
            // Subscribed during construction, before Start, so a handler is attached before any
            // message can arrive.
            ActionChannel.OnChannelMessageReceived += HandleActionChannelMessage;
        }

        public void Start()
        {
            ActionChannel.Start();
        }

        public void Close()
        {
            ActionChannel.Close();
        }

        #region Event handler

        private void HandleActionChannelMessage(object sender, ChannelMessageReceivedEventArgs e)
        {
            IMessage message = e.Message;
            MessageSession session = e.Session;

            try
            {
                IMessageHandler handler;
                if (ActionHandlerLoader.TryGetHandler(message, out handler))
                {
                    // Handle is looked up by name on the concrete type and called with the
                    // arguments in the order message, session, server, channel; sender here is the
                    // channel that raised the event. A message with no handler is ignored.
                    handler.GetType().GetMethod("Handle")
                           .Invoke(handler, new object[] { message, session, this, sender });
                }
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps an exception thrown by a handler, so the inner exception is
                // logged when present.
                Log.Error(ex.InnerException ?? ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        #endregion
    }
}
