/*
 * Client-side base that connects to a message server, decodes incoming messages with a parser
 * loaded from this assembly, and routes each message to the callbacks registered for its exact
 * runtime type. Call Init first, because it creates the client that Connect, Start, the send
 * methods and Close all use. After that, call Connect and then Start to begin receiving. Callbacks
 * are stored per message type and invoked through reflection with a typed MessageEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe
{
    public abstract class MessageServiceBase
    {
        /// <summary>
        /// Maps each message type to its callbacks in registration order; a callback registered
        /// twice is stored twice and then runs twice.
        /// </summary>
        private readonly IDictionary<Type, IList<Delegate>> _callbackDict;

        protected MessageClient Client;

        protected MessageServiceBase()
        {
            _callbackDict = new Dictionary<Type, IList<Delegate>>();
        }

        public void Init()
        {
            Client = new MessageClient();
            IMessageLoader loader = new MessageLoader();
            loader.TryLoad(Assembly.GetExecutingAssembly());
            IMessageParser parser = new BasicMessageParser();
            parser.SetLoader(loader);
            Client.SetParser(parser);

            Client.Received += HandleMessageReceived;
        }

        public bool Connect(string ip, int port)
        {
            return Client.TryConnect(ip, port);
        }

        public void Start()
        {
            Client.StartReceive();
        }

        public void Close()
        {
            // Calling Close before Init does nothing.
            if (Client == null)
            {
                return;
            }
            Client.Received -= HandleMessageReceived;
            Client.Close();
        }

        public virtual void SendMessageSync(IMessage message)
        {
            Client.SendSync(message, String.Empty);
        }

        public virtual void SendMessage(IMessage message)
        {
            Client.Send(message, String.Empty);
        }

        public virtual void SendMessage(IMessage message, IList<string> ids)
        {
            Client.Send(message, String.Empty);
        }

        public void Register<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            // The key is the type argument of the callback's second parameter, so a handler taking
            // MessageEventArgs<ResponseMessage> is stored under ResponseMessage.
            Type type = callback.Method.GetParameters()[1].ParameterType.GetGenericArguments()[0];
            IList<Delegate> callbackList;
            if (!_callbackDict.TryGetValue(type, out callbackList))
            {
                _callbackDict.Add(type, new List<Delegate> { callback });
            }
            else
            {
                callbackList.Add(callback);
            }
        }

        public void Unregister<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            Type type = callback.Method.GetParameters()[1].ParameterType.GetGenericArguments()[0];
            IList<Delegate> callbackList;
            if (!_callbackDict.TryGetValue(type, out callbackList))
            {
                return;
            }
            // List.Remove drops only the first matching entry, so a callback registered twice
            // needs two Unregister calls.
            callbackList?.Remove(callback);
        }

        private void HandleMessageReceived(object sender, MessageEventArgs args)
        {
            IMessage message = args.Message;
            Type msgType = message.GetType();

            IList<Delegate> callbackList;
            // The lookup uses the exact runtime type, so a callback registered for a base message
            // type is not reached by derived message types.
            if (!_callbackDict.TryGetValue(msgType, out callbackList))
            {
                return;
            }

            // Iterating over a copy lets a callback register or unregister during dispatch without
            // breaking this loop.
            foreach (Delegate callback in new List<Delegate>(callbackList))
            {
                // A new MessageEventArgs<T> is built for each callback from the untyped args' From
                // value and the message.
                object genericMsg = Activator.CreateInstance(typeof(MessageEventArgs<>).MakeGenericType(message.GetType()), new object[] { args.From, message });
                try
                {
                    callback.DynamicInvoke(sender, genericMsg);
                }
                catch (TargetInvocationException ex)
                {
                    Log.Error(ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Joins the values with the separator and puts none before the first, so a and b give a|b;
        /// null gives an empty string.
        /// </summary>
        private static string BuildWithSeparator(IEnumerable<string> valueToBuild, string separator = "|")
        {
            if (valueToBuild == null)
            {
                return string.Empty;
            }

            StringBuilder strBuilder = new StringBuilder();
            Boolean first = true;
            foreach (string id in valueToBuild)
            {
                if (first)
                {
                    first = false;
                    strBuilder.Append(id);
                }
                else
                {
                    strBuilder.AppendFormat("{0}{1}", separator, id);
                }
            }
            return strBuilder.ToString();
        }
    }
}
