/*
 * Keeps the same two subscription maps as ConcurrentEventAggregator, by string key and by
 * EventArgs type, but in plain Dictionary instances holding lists of handlers and with no locking.
 * Subscribe appends to a list, creating it on first use; Unsubscribe removes one matching entry;
 * Publish walks the list in subscription order. Type subscriptions are filed under the second
 * parameter type of the handler's method rather than under T. Type publishing swallows handler
 * exceptions, while key publishing lets the first one propagate and end the loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sytazo
{
    public class EventAggregator
    {
        /// <summary>
        /// 全局订阅字典
        /// </summary>
        private readonly IDictionary<Type, IList<Delegate>> _typeCallbackMapping;

        private readonly IDictionary<string, IList<EventHandler>> _keyCallbackMapping;

        public EventAggregator()
        {
            _typeCallbackMapping = new Dictionary<Type, IList<Delegate>>();
            _keyCallbackMapping = new Dictionary<string, IList<EventHandler>>();
        }

        public void Publish(string key)
        {
            Publish(null, key);
        }

        public void Publish(object publisher, string key)
        {
            if (!_keyCallbackMapping.TryGetValue(key, out var eventHandlers)) return;

            // The loop enumerates the live list, so a handler that subscribes or unsubscribes
            // under the same key while it runs makes the List enumerator throw
            // InvalidOperationException.
            foreach (var eventHandler in eventHandlers)
            {
                eventHandler.Invoke(publisher, EventArgs.Empty);
            }
        }

        public void Publish<T>(T args) where T : EventArgs
        {
            Publish(null, args);
        }

        public void Publish<T>(object publisher, T args) where T : EventArgs
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            Type type = args.GetType();
            // The lookup uses the runtime type of args, so a handler is reached only when its
            // method's second parameter type is exactly that type.
            if (!_typeCallbackMapping.TryGetValue(type, out var eh))
                return;

            foreach (var callback in eh)
            {
                try
                {
                    // An exception thrown inside a handler arrives wrapped in
                    // TargetInvocationException and is discarded, so the remaining handlers still
                    // run.
                    callback.DynamicInvoke(publisher, args);
                }
                catch (TargetInvocationException)
                {
                    // ignore
                }
            }
        }

        public void Subscribe(string key, EventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // The first subscription for a key creates its list and later ones append, so a
            // duplicate handler runs once per subscription.
            if (!_keyCallbackMapping.TryGetValue(key, out var callbackList))
            {
                _keyCallbackMapping.Add(key, new List<EventHandler> { handler });
                return;
            }

            callbackList.Add(handler);
        }

        public void UnsubscribeAll(string key)
        {
            _keyCallbackMapping.Remove(key);
        }

        public void Subscribe<T>(EventHandler<T> callback) where T : EventArgs
        {
            if (callback == null)
                return;
            // The key is the target method's second parameter type, not typeof(T): a method
            // declared as (object, EventArgs) and converted to EventHandler<TArgs> through
            // variance is filed under EventArgs and fires only when the published args are exactly
            // of type EventArgs.
            Type type = callback.Method.GetParameters()[1].ParameterType;
            if (!_typeCallbackMapping.TryGetValue(type, out var callbackList))
            {
                _typeCallbackMapping.Add(type, new List<Delegate> { callback });
                return;
            }

            _typeCallbackMapping[type].Add(callback);
        }

        public void Unsubscribe<T>(EventHandler<T> callback) where T : EventArgs
        {
            if (callback == null)
                return;

            Type type = callback.Method.GetParameters()[1].ParameterType;
            // Uses the same key derivation as Subscribe so the handler is looked for where it was
            // filed; List.Remove drops the first equal delegate, and an emptied list stays in the
            // map.
            if (!_typeCallbackMapping.TryGetValue(type, out var eh))
                return;

            _typeCallbackMapping[type]?.Remove(callback);
        }

        public void Unsubscribe(string key, EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }

            // Removes only the first matching occurrence, and the key stays even when its list
            // becomes empty.
            if (_keyCallbackMapping.TryGetValue(key, out var eventHandlers))
                eventHandlers.Remove(handler);
        }
    }
}
