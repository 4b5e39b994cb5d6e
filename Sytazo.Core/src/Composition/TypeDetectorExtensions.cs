/*
 * Binds a handler that receives every instance of T a detector finds. It can replay the instances
 * already detected first, then it subscribes to NewTypesDetected so each later detection runs the
 * handler for the new instances that pass the filter. The overload without a filter passes one
 * that accepts every type.
 */
using System;

namespace Sytazo.Composition
{
    public static class TypeDetectorExtensions
    {
        public static void OnTypeDetected<T>(this ITypeDetector typeDetector, Action<T> typeProcessingMethod,
            bool processTypesAlreadyDetected = false)
        {
            typeDetector.OnTypeDetected(typeProcessingMethod, t => true, processTypesAlreadyDetected);
        }

        /// <summary>
        /// 绑定检视处理程序，用于处理检视到的类型实例。
        /// </summary>
        /// <typeparam name="T">类型。</typeparam>
        /// <param name="typeDetector">检视器。</param>
        /// <param name="typeProcessingMethod">处理程序。</param>
        /// <param name="typeFilter">类型过滤器。如果需要检视的类型的基类是 <typeparamref name="T" />， 将要被检视。</param>
        /// <param name="processTypesAlreadyDetected">是否重复处理已经被检视过的类型。</param>
        public static void OnTypeDetected<T>(this ITypeDetector typeDetector, Action<T> typeProcessingMethod,
            Predicate<Type> typeFilter, bool processTypesAlreadyDetected = false)
        {
            if (typeDetector == null)
            {
                throw new ArgumentNullException(nameof(typeDetector));
            }

            // Replays instances detected earlier; typeFilter applies to them as to types detected
            // later.
            if (processTypesAlreadyDetected)
            {
                var existsObjects = typeDetector.GetDetectedObjects<T>();
                foreach (var existsObject in existsObjects)
                {
                    if (typeFilter(existsObject.GetType()))
                    {
                        typeProcessingMethod(existsObject);
                    }
                }
            }

            // The handler is never removed. It runs on every later detection for as long as the
            // detector lives. Types replayed above are not reported again, because a detector
            // keeps each type's first registration.
            typeDetector.NewTypesDetected += (sender, e) =>
            {
                var objects = e.GetTypeOf<T>(typeFilter);
                foreach (var o in objects)
                {
                    typeProcessingMethod(o);
                }
            };
        }
    }
}
