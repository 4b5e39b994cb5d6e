/*
 * Wraps a MessageClient and routes each received message to the callbacks registered for its
 * concrete type. Init must run before Start. It gives the parser its loader, installs the parser
 * on the inner client and subscribes to Received. Register and Unregister key callbacks by the
 * message type read from the callback's second parameter. HandleMessageReceived looks up the list
 * for the incoming message's runtime type, builds a typed MessageEventArgs<T> and invokes each
 * callback in turn. Close unsubscribes before closing the inner client.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sytazo.Pipe.Socket;

namespace Sytazo.Pipe.Protocol
{
    public class BasicMessageClient
    {
        private MessageClient _client;
        private readonly IDictionary<Type, IList<Delegate>> _callbackDict;
        internal MessageClient MessageClient => _client;

        internal ISocketClient SocketClient
        {
            get => _client?.SocketClient;
            // The value is forwarded only when an inner client exists; otherwise it is discarded.
            set
            {
                if (_client != null)
                {
                    _client.SocketClient = value;
                }
            }
        }

        public BasicMessageClient()
        {
            _client = new MessageClient();
            _callbackDict = new Dictionary<Type, IList<Delegate>>();
        }

        public void Init(IMessageLoader messageLoader, IMessageParser messageParser)
        {
            messageParser.SetLoader(messageLoader);
            _client.SetParser(messageParser);
            _client.Received += HandleMessageReceived;
        }

        public bool Connect(string ip, int port)
        {
            return _client.TryConnect(ip, port);
        }

        public void Start()
        {
            _client.StartReceive();
        }

        public void Close()
        {
            if (_client == null) return;
            _client.Received -= HandleMessageReceived;
            _client.Close();
        }

        public bool SendMessage(IMessage message)
        {
            return _client != null && _client.TrySend(message);
        }

        public void Register<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            // The key comes from the delegate's method signature. For a handler (object,
            // MessageEventArgs<Ping>), the second parameter's generic argument gives Ping.
            var callbackParams = callback.Method.GetParameters();
            var type = callbackParams[1].ParameterType.GetGenericArguments()[0];

            IList<Delegate> callbackObj;
            // A type seen for the first time gets a new list and later callbacks are appended to
            // it, so adding the same delegate twice keeps both entries.
            if (!_callbackDict.TryGetValue(type, out callbackObj))
            {
                _callbackDict.Add(type, new List<Delegate> { callback });
            }
            else
            {
                callbackObj.Add(callback);
            }
        }

        public void Unregister<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            var callbackParams = callback.Method.GetParameters();
            var type = callbackParams[1].ParameterType.GetGenericArguments()[0];
            IList<Delegate> callbackObj;

            // An unknown type is a no-op; otherwise Remove drops one matching delegate from the
            // list.
            if (!_callbackDict.TryGetValue(type, out callbackObj)) return;
            callbackObj?.Remove(callback);
        }

        private void HandleMessageReceived(object sender, MessageEventArgs args)
        {
            var message = args.Message;
            var type = message.GetType();
            IList<Delegate> callbackObj;
            // The lookup uses the exact runtime type, so a callback registered for a base type
            // does not receive derived messages.
            if (!_callbackDict.TryGetValue(type, out callbackObj)) return;

            // Iterating a copy lets a callback Register or Unregister during dispatch without
            // breaking the loop.
            foreach (var callback in new List<Delegate>(callbackObj))
            {
                // The typed args are built by reflection because T is known only at runtime; a
                // fresh instance is made for each callback.
                var messageArgs = Activator.CreateInstance(typeof(MessageEventArgs<>).MakeGenericType(type), new object[] { args.From, message });
                try
                {
                    // Exceptions thrown inside a callback arrive wrapped in
                    // TargetInvocationException and are caught, so the remaining callbacks still
                    // run.
                    callback.DynamicInvoke(sender, messageArgs);
                }
                catch (TargetInvocationException)
                {
                }
            }
        }
    }
}
