/*
 * Routes events from publishers to subscribers through two concurrent dictionaries: one keyed by
 * string that holds an EventHandler multicast delegate, and one keyed by the EventArgs type that
 * holds a combined generic delegate. Subscribing and unsubscribing build a new delegate with
 * Delegate.Combine or Delegate.Remove inside AddOrUpdate and store it in place of the old value,
 * so no shared list is mutated. Publishing by key invokes the multicast delegate in one call, so a
 * throwing handler stops the ones after it. Publishing by type invokes each handler separately and
 * swallows exceptions the handlers throw.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace Sytazo
{
    public class ConcurrentEventAggregator
    {
        /// <summary>
        /// 全局订阅字典
        /// </summary>
        private readonly ConcurrentDictionary<Type, Delegate> _typeCallbackMapping = new ConcurrentDictionary<Type, Delegate>();
        /// <summary>
        /// A value can be null after Unsubscribe removes the last handler or targets an unknown
        /// key; Publish tolerates that through the null-conditional invoke.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventHandler> _keyCallbackMapping = new ConcurrentDictionary<string, EventHandler>();

        public void Publish(string key)
        {
            Publish(null, key);
        }

        public void Publish(object publisher, string key)
        {
            if (!_keyCallbackMapping.TryGetValue(key, out EventHandler eventHandler))
                return;

            eventHandler?.Invoke(publisher, EventArgs.Empty);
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
            // The lookup uses the runtime type of args rather than T, so a derived args instance
            // does not reach handlers filed under its base type; a null entry left by Unsubscribe
            // counts as no subscribers.
            if (!_typeCallbackMapping.TryGetValue(type, out Delegate eh) || eh == null)
                return;

            // Handlers run one at a time so one failure does not skip the rest: DynamicInvoke
            // wraps an exception thrown inside a handler in TargetInvocationException, which is
            // discarded, while exceptions raised by DynamicInvoke itself still propagate.
            foreach (var callback in eh.GetInvocationList())
            {
                try
                {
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

            // The add path stores handler alone and the update path appends it to the existing
            // invocation list, so subscribing the same handler twice makes it run twice per
            // Publish.
            _keyCallbackMapping.AddOrUpdate(key, handler, (_, eventHandler) => (EventHandler)Delegate.Combine(eventHandler, handler));
        }

        [Obsolete("不要用这个取消全局")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UnsubscribeAll(string key)
        {
            _keyCallbackMapping.TryRemove(key, out _);
        }

        [Obsolete("使用Subscribe(string key, EventHandler handler)代替")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Subscribe<T>(EventHandler<T> callback) where T : EventArgs
        {
            if (callback == null)
                return;

            Type type = typeof(T);
            _typeCallbackMapping.AddOrUpdate(type, callback, (_, d) => Delegate.Combine(d, callback));
        }

        [Obsolete("使用Unsubscribe(string key, EventHandler handler)代替")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Unsubscribe<T>(EventHandler<T> callback) where T : EventArgs
        {
            if (callback == null)
                return;

            Type type = typeof(T);
            // An unknown type gains a null entry; for a known type Delegate.Remove drops the last
            // occurrence of callback and yields null once no handlers remain.
            _typeCallbackMapping.AddOrUpdate(type, (Delegate)null, (_, d) => Delegate.Remove(d, callback));
        }

        public void Unsubscribe(string key, EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }

            // Same pattern for string keys: an unknown key gains a null entry, and a handler
            // subscribed twice loses only one occurrence per call.
            _keyCallbackMapping.AddOrUpdate(key, (EventHandler)null, (_, d) => (EventHandler)Delegate.Remove(d, handler));
        }
    }
}
