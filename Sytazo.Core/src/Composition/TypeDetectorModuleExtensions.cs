/*
 * Turns detected IModule instances into ordered initialization. Each detector is registered once,
 * with its own pending list and set of initialized type names. Each detected module joins the
 * pending list. Repeated passes then initialize every module whose ModuleAttribute dependencies,
 * given as type full names, are already initialized, until a pass makes no progress. Modules whose
 * dependencies have not arrived stay pending and are retried when the next module is detected.
 * Failures are collected and thrown together once the passes finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Composition
{
    /// <summary>
    /// 检视器的模块检视扩展方法。
    /// </summary>
    [Obsolete("TypeDetector 使用传统的反射实现，性能较低。建议使用 dotnetCampus.Telescope 替代。")]
    public static class TypeDetectorModuleExtensions
    {
        /// <summary>
        /// This static set holds every watched detector, and entries are never removed. It is what
        /// stops a second StartWatchingOnNewModules call on the same detector.
        /// </summary>
        private static readonly HashSet<ITypeDetector> Detectors = new HashSet<ITypeDetector>();

        /// <summary>
        /// 从此检视器检视的类型集合中自动检视所有模块。
        /// </summary>
        [Obsolete("TypeDetector 使用传统的反射实现，性能较低。建议使用 dotnetCampus.Telescope 替代。")]
        public static void StartWatchingOnNewModules(this ITypeDetector typeDetector)
        {
            StartWatchingOnNewModules(typeDetector, t => true);
        }

        /// <summary>
        /// 从此检视器检视的类型集合中自动检视所有模块。
        /// </summary>
        /// <param name="typeDetector">检视器。</param>
        /// <param name="typeFilter">类型过滤器。如果需要检视的类型的基类是 <see cref="IModule"/>， 将要被检视。</param>
        [Obsolete("TypeDetector 使用传统的反射实现，性能较低。建议使用 dotnetCampus.Telescope 替代。")]
        public static void StartWatchingOnNewModules(this ITypeDetector typeDetector, Predicate<Type> typeFilter)
        {
            if (Detectors.Contains(typeDetector))
            {
                throw new InvalidOperationException("此TypeDetector已经在检测IModule，不可重复调用此方法。");
            }

            // This state is captured by the handler below, so it is shared by every detection on
            // this detector.
            var data = new TypeDetectorData();
            Detectors.Add(typeDetector);

            // Passing true makes modules detected before this call also go through
            // InitializeModule, in the order the detector returns them.
            typeDetector.OnTypeDetected<IModule>(module => InitializeModule(module, data), typeFilter, true);
        }

        [Obsolete("请使用 StartWatchingOnNewModules 替代。")]
        public static void DetectModules(this ITypeDetector typeDetector)
        {
            StartWatchingOnNewModules(typeDetector);
        }

        [Obsolete("请使用 StartWatchingOnNewModules 替代。")]
        public static void DetectModules(this ITypeDetector typeDetector, Predicate<Type> typeFilter)
        {
            StartWatchingOnNewModules(typeDetector, typeFilter);
        }

        private static void InitializeModule(IModule module, TypeDetectorData data)
        {
            if (!data.PendingModules.Contains(module))
            {
                data.PendingModules.Add(module);
            }

            var builder = new ModulesInitializationException.Builder();

            bool hasInitialized = true;
            // Example: A depends on B's full name and the pending list is [A, B]. Pass 1 skips A
            // and initializes B. Pass 2 initializes A. Pass 3 finds nothing to do, and the loop
            // ends.
            while (hasInitialized)
            {
                hasInitialized = false;
                // 在本地变量 modules 里进行遍历，不要直接遍历 data.PendingModules，以防止后面移除元素时出错。
                var modules = data.PendingModules.ToArray();

                foreach (var pendingModule in modules)
                {
                    if (!CanInitialize(pendingModule, data.InitializedModuleNames))
                    {
                        continue;
                    }

                    try
                    {
                        pendingModule.Initialize();
                    }
                    catch (Exception ex)
                    {
                        builder.Append(pendingModule, ex);
                    }

                    // A module whose Initialize threw is still recorded as initialized and removed
                    // from the pending list, so its dependents still run and it is not retried.
                    data.InitializedModuleNames.Add(pendingModule.GetType().FullName);
                    data.PendingModules.Remove(pendingModule);
                    hasInitialized = true;
                }
            }

            // The exception leaves the detection handler, so it reaches the code that raised the
            // detection. It holds only the failures from the passes of this call.
            builder.ThrowsIfExceptionsAny("Modules initializing failed. See Exceptions property for more help.");
        }

        private static bool CanInitialize(IModule module, HashSet<string> initializedModuleNames)
        {
            // inherit is true, so a ModuleAttribute on a base class also applies.
            var attr = module.GetType().GetCustomAttributes(typeof(ModuleAttribute), true).FirstOrDefault() as ModuleAttribute;

            if (attr == null)
            {
                return true;
            }

            // Null and empty DependsOn both mean the module has no dependencies.
            if (attr.DependsOn == null || !attr.DependsOn.Any())
            {
                return true;
            }

            // Dependency names must equal the Type.FullName of an initialized module. A misspelled
            // name keeps the module pending forever.
            return attr.DependsOn.All(initializedModuleNames.Contains);
        }

        private class TypeDetectorData
        {
            public TypeDetectorData()
            {
                PendingModules = new List<IModule>();
                InitializedModuleNames = new HashSet<string>();
            }

            public List<IModule> PendingModules { get; private set; }
            public HashSet<string> InitializedModuleNames { get; private set; }
        }
    }
}
