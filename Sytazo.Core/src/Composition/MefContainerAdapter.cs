/*
 * Maps a service type to an instance through two concurrent tables. A table of Lazy factories
 * answers synchronous lookups. A table of TaskCompletionSource objects lets GetAsync callers wait
 * for a type that has not been registered yet. Set<T>(Func<T>) fills the lazy table and completes
 * any waiter still pending. Set<T>(Func<Task<T>>) completes a pending or new source once its
 * creator finishes. Overloads that take a contract name or a raw value, and the GetAll overloads,
 * are marked obsolete with error: true, so calls to them do not compile, and they throw at run
 * time.
 */
namespace Sytazo.Composition
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// MEF 的 Container 适配器。
    /// </summary>
    public class MefContainerAdapter : IContainerAdapter
    {
        public object Get(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // 先从 LazyDictionary 中查找
            if (LazyDictionary.TryGetValue(type, out var lazyResult))
            {
                // Reading Value runs the factory on the first lookup only. Every later Get for the
                // type returns the same object, or rethrows the exception the factory threw,
                // because Lazy caches that exception as well.
                return lazyResult.Value;
            }

            // 如果没有找到，再从异步中获取
            if (AsyncDictionary.TryGetValue(type, out var result) && result.Task.IsCompleted)
            {
                // IsCompleted is also true for faulted or cancelled tasks, and then Result throws
                // an AggregateException instead of returning.
                return result.Task.Result;
            }

            // A type that has only a pending async registration also ends here, because its task
            // has not completed yet.
            throw new ExportNotFoundException(type);
        }

        public TService Get<TService>()
        {
            var type = typeof(TService);

            return (TService)Get(type);
        }

        public async Task<TService> GetAsync<TService>()
        {
            var type = typeof(TService);

            if (LazyDictionary.TryGetValue(type, out var lazyResult))
            {
                return (TService)lazyResult.Value;
            }

            // A source already in the table is reused, so every waiter on the same type shares one
            // source, and so does a later async Set.
            var source =
                AsyncDictionary.AddOrUpdate(type,
                        o=>new TaskCompletionSource<object>(),
                        (t,o)=>o);
            // This second check covers a synchronous Set that ran between the first check and the
            // registration above. That Set found no pending source to complete, so without this
            // check the await below would never finish.
            if (LazyDictionary.TryGetValue(type, out lazyResult))
            {
                return (TService)lazyResult.Value;
            }
            var result = await source.Task.ConfigureAwait(false);
            return (TService)result;
        }

        /// <summary>
        /// 定义一个类，当 Container 需要此类的实例时再创建，并且只创建一次此类的实例。
        /// </summary>
        /// <typeparam name="T">需要定义的类型。</typeparam>
        /// <param name="creator">调用方法以提供给定类型的实例。</param>
        public void Set<T>(Func<T> creator)
        {
            if (creator == null)
            {
                throw new ArgumentNullException(nameof(creator));
            }

            // The factory boxes T to object. ExecutionAndPublication lets only one thread run
            // creator, even when several threads call Get for the type at once.
            var lazy = new Lazy<object>(() => creator(), LazyThreadSafetyMode.ExecutionAndPublication);
            // This replaces any earlier registration for T, so later Get calls use this creator.
            LazyDictionary[typeof(T)] = lazy;

            // A source is completed only if someone is still waiting. A source that already holds
            // a result keeps its old value for code that kept its task.
            if (AsyncDictionary.TryGetValue(typeof(T), out var tcs) && !tcs.Task.IsCompleted)
            {
                // The instance is created on the thread pool instead of inside Set. If creator
                // throws, the waiters receive the exception.
                Task.Run(() =>
                {
                    try
                    {
                        tcs.TrySetResult(lazy.Value);
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                });
            }
        }

        /// <summary>
        /// 异步定义一个类，当 Container 需要此类的实例时再创建，并且只创建一次此类的实例。
        /// </summary>
        /// <typeparam name="T">需要定义的类型。</typeparam>
        /// <param name="asyncCreator">异步调用方法以提供给定类型的实例。</param>
        public Task Set<T>(Func<Task<T>> asyncCreator)
        {
            if (asyncCreator == null)
            {
                throw new ArgumentNullException(nameof(asyncCreator));
            }

            // A finished source is replaced by a new one, so this registration can give a new
            // result. A pending source is kept, so callers already awaiting GetAsync receive this
            // creator's result. Until the task completes, Get throws ExportNotFoundException for T
            // unless a lazy registration exists.
            var tcs = AsyncDictionary.AddOrUpdate(typeof(T),
                o => new TaskCompletionSource<object>(),
                (t, o) => o.Task.IsCompleted ? new TaskCompletionSource<object>() : o);
            // If the creator faults or is cancelled, waiters receive that outcome and the returned
            // task faults.
            return asyncCreator().ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else if (t.IsFaulted)
                {
                    // The inner exceptions are passed on one by one, so awaiting waiters see the
                    // creator's own exception and not a nested AggregateException.
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else
                {
                    tcs.TrySetResult(t.Result);
                }
                t.GetAwaiter().GetResult();
            });
        }

        public void LazySet<T>() where T : new()
        {
            // Creates T through its parameterless constructor on the first Get, once. Only the
            // lazy table is written.
            LazyDictionary[typeof(T)] = new Lazy<object>(() => new T(), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        private ConcurrentDictionary<Type, Lazy<object>> LazyDictionary { get; } = new();

        private ConcurrentDictionary<Type, TaskCompletionSource<object>> AsyncDictionary { get; } = new();

        /// <summary>
        /// EditorBrowsable Never hides these members from IntelliSense. With Obsolete error: true,
        /// any call to them is a compile error, and the throw is reached only through reflection or
        /// late binding.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。",
            error: true)]
        public object Get(Type type, string contractName)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。");
        }

        [Obsolete("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。", error: true)]
        public TService Get<TService>(string contractName)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。",
            error: true)]
        public object Get(Type type, Type metadataType, string contractName)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持带有 contractName 的 Get 方法，请使用无 contractName 的重载替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。", error: true)]
        public IEnumerable<TService> GetAll<TService>()
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。", error: true)]
        public IEnumerable<object> GetAll(Type type)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。", error: true)]
        public IEnumerable<object> GetAll(Type type, Type metadataType, string contractName)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持 GetAll 方法，请使用 dotnetCampus.Telescope 替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持此 Set<T> 方法，请使用委托版本的重载替代。", error: true)]
        public void Set<T>(T value)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持此 Set<T> 方法，请使用委托版本的重载替代。");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("跨平台版本的 Container 不再支持带有 contractName 的 Set 方法，请使用委托版本的重载替代。", error: true)]
        public void Set<T>(string contractName, T value)
        {
            throw new PlatformNotSupportedException("跨平台版本的 Container 不再支持带有 contractName 的 Set 方法，请使用委托版本的重载替代。");
        }
    }
}
