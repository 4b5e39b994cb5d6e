/*
 * Copies the values of all public, readable and writable instance properties of one T onto another
 * as a shallow copy, so reference-typed values end up shared. The first call for a given T emits a
 * dynamic method that does the copy, stores it in a static per-type cache and runs it. Later calls
 * for that T go straight to the cached delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Sytazo.Paint.Framework
{
    public static class Clone
    {
        private static Dictionary<Type, Delegate> CachedIL
        {
            get => m_CachedIL;
            set => m_CachedIL = value;
        }

        private static Dictionary<Type, Delegate> m_CachedIL = new Dictionary<Type, Delegate>();

        public static void CloneObjectWithIL<T>(T source, T los)
        {
            if (CachedIL.ContainsKey(typeof(T)))
            {
                var action = (Action<T, T>)CachedIL[typeof(T)];
                action(source, los);
                return;
            }

            DynamicMethod method = new DynamicMethod("Clone", null, new Type[] { typeof(T), typeof(T) });
            ILGenerator generator = method.GetILGenerator();

            var properties = typeof(T).GetProperties().Where(temp => temp.CanRead && temp.CanWrite && temp.GetSetMethod() != null);

            foreach (var temp in properties)
            {
                if (!temp.GetAccessors(true)[0].IsStatic)
                {
                    // The target goes on the stack first, then the getter replaces the source with
                    // its value, leaving target and value in the order the setter consumes them.
                    generator.Emit(OpCodes.Ldarg_1);
                    generator.Emit(OpCodes.Ldarg_0);
                    generator.Emit(OpCodes.Callvirt, temp.GetMethod);
                    generator.Emit(OpCodes.Callvirt, temp.SetMethod);
                }
            }

            generator.Emit(OpCodes.Ret);

            var fun = (Action<T, T>)method.CreateDelegate(typeof(Action<T, T>));

            CachedIL[typeof(T)] = fun;

            fun(source, los);
        }
    }
}
