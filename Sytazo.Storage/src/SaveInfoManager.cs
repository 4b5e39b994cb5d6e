/*
 * Maps save info type names to factory delegates and creates instances by name. Types come in from
 * assemblies scanned on background tasks, from creator lists registered per assembly, or one at a
 * time. _loadedAssemblies records the assemblies already seen, and the manager's own assembly is
 * recorded from the start, so LoadAsync does not scan them again. TryGet waits while any LoadAsync
 * call is running. Creators built by reflection call a constructor delegate taken from a per-type
 * cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Cache;
using Sytazo.Storage.SaveInfoManagerInjections;
using Sytazo.Threading;

namespace Sytazo.Storage
{
    /// <summary>
    /// Document节点管理器
    /// </summary>
    public class SaveInfoManager : ISaveInfoManager
    {
        /// <summary>
        /// Used as a set of assemblies already scanned or registered; in every path the value is
        /// the same assembly as the key.
        /// </summary>
        private readonly ConcurrentDictionary<Assembly, Assembly> _loadedAssemblies;
        /// <summary>
        /// Starts signaled so TryGet does not block before any load, and is reset while loads are
        /// running.
        /// </summary>
        private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(true);

        /// <summary>
        /// Ordinal comparer, so type names are matched exactly and case-sensitively.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<SaveInfo>> _creatorDictionary =
            new ConcurrentDictionary<string, Func<SaveInfo>>(StringComparer.Ordinal);

        /// <summary>
        /// The factory compiles a lambda that calls the type's parameterless constructor;
        /// Expression.New throws for a type without one.
        /// </summary>
        private readonly CachePool<Type, Func<SaveInfo>> _constructorCache =
            new CachePool<Type, Func<SaveInfo>>(u => Expression.Lambda<Func<SaveInfo>>(Expression.New(u)).Compile(), true);

        /// <summary>
        /// Null when the parameterless constructor is used; LoadAsync then falls back to
        /// Assembly.GetTypes.
        /// </summary>
        private IAssemblyTypesLoader AssemblyTypesLoader { get; }

        public SaveInfoManager()
        {
            // The storage assembly is recorded as loaded here, so a later LoadAsync passing it
            // takes the completed-task path and does not scan it.
            var version = typeof(SaveInfoManager).Assembly;
            _loadedAssemblies = new ConcurrentDictionary<Assembly, Assembly>(new[]
            {
                new KeyValuePair<Assembly, Assembly>(version, version)
            });
            
            AssemblyStorageGeneratedSaveInfoProvider.AddStorageAssemblySaveInfo(this);
        }

        /// <summary>
        /// Chains to the default constructor first, so the storage assembly is recorded before the
        /// loader is stored.
        /// </summary>
        public SaveInfoManager(IAssemblyTypesLoader assemblyTypesLoader) : this()
        {
            AssemblyTypesLoader = assemblyTypesLoader;
        }
        #region ISaveInfoManager 成员

        /// <summary>
        /// 加载指定程序集的所有节点类型
        /// </summary>
        /// <param name="assemblies"></param>
        public void Load(params Assembly[] assemblies)
        {
            // Blocks the caller until every scan task has finished; an exception from a scan is
            // rethrown here.
            LoadAsync(assemblies).GetAwaiter().GetResult();
        }

        public bool TryGet(string typeName, [NotNullWhen(true)] out SaveInfo? saveInfo)
        {
           
            // Waits only for LoadAsync calls; direct RegisterSaveInfoCreator calls do not reset
            // the event and are not waited for.
            _resetEvent.Wait();
            
            if (_creatorDictionary.TryGetValue(typeName, out var func))
            {
                // The creator runs on every call, so reflection-built creators return a new
                // instance for each lookup.
                saveInfo = func.Invoke();
                return true;
            }

            saveInfo = null;

            return false;
        }
        #endregion

        #region 不公开成员

        /// <summary>
        /// Number of LoadAsync calls in progress; only the call that brings it back to zero signals
        /// the event again.
        /// </summary>
        private volatile int _loadingCount;

        /// <summary>
        /// 添加创建类型
        /// </summary>
        /// <param name="types"></param>
        private void Load(IEnumerable<Type> types)
        {
            foreach (var type in types)
            {
                // Types without the contract attribute, or with an empty name, are skipped
                // silently.
                TryRegisterType(type);
            }
        }

        public bool TryRegisterType(Type type)
        {
            // inherit is false, so the attribute must be declared on the type itself and is not
            // taken from a base class.
            if (!type.IsDefined(typeof(SaveInfoContractAttribute), false))
            {
                return false;
            }

            var attribute = type.GetCustomAttribute<SaveInfoContractAttribute>(false);
            if (string.IsNullOrEmpty(attribute.Name))
            {
                return false;
            }

            // No explicit creator is passed, so one is built from the type's parameterless
            // constructor.
            RegisterSaveInfoCreator(type, attribute, null);

            return true;
        }

        
        public void RegisterSaveInfoCreator(Type saveInfoType, SaveInfoContractAttribute attribute, Func<SaveInfo>? creator = null)
        {
            var key = attribute.Name;

            // BuildCreator looks up the cached constructor delegate only when an instance is
            // requested, not at registration.
            creator = creator ?? BuildCreator(saveInfoType);

            // With Overwrite the new creator replaces any creator under this name; otherwise the
            // first registration stays. Example: two types both named "Shape", where the second
            // has Overwrite true, leave the second's creator registered; with false, the first's
            // creator stays.
            if (attribute.Overwrite)
            {
                _creatorDictionary.AddOrUpdate(key, _ => creator, (_, _) => creator);
                return;
            }

            _creatorDictionary.GetOrAdd(key, creator);
        }


        /// <summary>
        /// 注册存在节点构造器该程序集，外部调用
        /// </summary>
        /// <param name="creatorsInfo"></param>
        public void RegisterAssemblySaveInfoCreators(in ManualRegisterAssemblySaveInfoCreatorsInfo creatorsInfo)
        {
            // Recording the assembly makes a later LoadAsync on it take the completed-task path
            // instead of scanning it.
            _loadedAssemblies.TryAdd(creatorsInfo.RegisterAssembly, creatorsInfo.RegisterAssembly);
            foreach (var saveInfo in creatorsInfo.SaveInfoCreatorInfoList)
            {
                RegisterSaveInfoCreator(saveInfo.SaveInfoType, saveInfo.SaveInfoContractAttribute, saveInfo.Creator);
            }
        }

        internal void RegisterSaveInfoCreator(string attributeName, Func<SaveInfo> creator)
        {
            // Unlike the public overload, this ignores Overwrite: a name already present always
            // keeps its creator.
            _creatorDictionary.TryAdd(attributeName, creator);
        }

        /// <summary>
        /// 异步加载所有，提高单线程效率
        /// </summary>
        /// <param name="assemblies"></param>
        /// <returns></returns>
        public async Task LoadAsync(params Assembly[] assemblies)
        {
            // Reset and increment share a lock with the decrement and Set in finally, so a
            // finishing load cannot signal the event between another load's reset and its
            // increment.
            lock (_resetEvent)
            {
                _resetEvent.Reset();

                Interlocked.Increment(ref _loadingCount);
            }

            try
            {
                // One slot per input assembly, each filled with either a scan task or a completed
                // task; an empty array leaves nothing to wait for.
                var tasks = new Task[assemblies.Length];

                for (var index = 0; index < assemblies.Length; index++)
                {
                    var assembly = assemblies[index];

                    // A new assembly is recorded and a background scan starts; an assembly already
                    // recorded gets a completed task. The factories run inside AddOrUpdate, before
                    // the loop moves on, so index still belongs to this iteration when
                    // tasks[index] is assigned. Without concurrent calls, an assembly listed twice
                    // in one call is scanned only at its first occurrence.
                    _loadedAssemblies.AddOrUpdate(assembly, _ =>
                    {
                        tasks[index] = Task.Run(() =>
                        {
                            // Prefers the injected loader; Assembly.GetTypes throws
                            // ReflectionTypeLoadException when some types cannot be loaded, which
                            // faults this task.
                            var types = AssemblyTypesLoader?.GetTypes(assembly) ?? assembly.GetTypes();
                            Load(types);
                        });

                        return assembly;
                    }, (_, _) =>
                    {
                        tasks[index] = CompletedTask.Value;

                        return assembly;
                    });
                }

                // A faulted scan rethrows here, and the finally block still lowers the count so
                // waiting TryGet callers are released.
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            finally
            {
                lock (_resetEvent)
                {
                    // Only the last load to finish signals, so TryGet stays blocked while
                    // overlapping loads remain.
                    if (Interlocked.Decrement(ref _loadingCount) == 0)
                    {
                        _resetEvent.Set();
                    }
                }
            }
        }

        private Func<SaveInfo> BuildCreator(Type type)
        {
            // The cache is queried on each invocation rather than once when the creator is built.
            return () => _constructorCache[type]();
        }

        #endregion
    }
}
