/*
 * Static helpers that read and write fields and properties and invoke methods through reflection,
 * including non-public members. Instance lookups go through GetMember, which walks from the
 * object's runtime type up through its base types, because members private to a base type are not
 * returned when querying a derived type; static lookups search only the given type. Methods can be
 * called in two ways. Either by argument list, where every matching declaration in the hierarchy
 * is collected and exactly one must remain, or by explicit parameter types resolved through
 * Type.GetMethod.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sytazo.Reflection
{
    /// <summary>
    /// 反射工具集, 能够获取类成员, 反射调用, 设置非public, 枚举等.
    /// </summary>
    public static class Reflector
    {
        /// <summary>
        /// Public and non-public instance members; without DeclaredOnly these also include
        /// inherited public and protected members, but not members private to a base type.
        /// </summary>
        private const BindingFlags InstanceBindFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// The static counterpart; lacking FlattenHierarchy, it finds only statics declared on the
        /// queried type itself.
        /// </summary>
        private const BindingFlags StaticBindFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// 获取类型的私有或接口字段值
        /// </summary>
        /// <param name="instance">目标类型</param>
        /// <param name="fieldName">字段名</param>
        /// <returns></returns>
        public static object GetField(object instance, string fieldName)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            if (fieldName == null)
            {
                throw new ArgumentNullException(nameof(fieldName));
            }

            // Searches the runtime type first, then each base type in turn, stopping at the first
            // type that yields a field of that name.
            var field = GetMember(
                instance.GetType(),
                t => t.GetField(fieldName, InstanceBindFlags));
            if (field == null)
            {
                throw new MissingFieldException(fieldName);
            }
            return field.GetValue(instance);
        }

        /// <summary>
        /// 设置类型的私有或接口字段值(这不是个安全的方法)
        /// </summary>
        /// <param name="instance">目标类型</param>
        /// <param name="fieldName">字段名</param>
        /// <param name="value">值</param>
        public static void SetField(object instance, string fieldName, object value)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            if (fieldName == null)
            {
                throw new ArgumentNullException(nameof(fieldName));
            }
            var field = GetMember(
                                instance.GetType(),
                                t => t.GetField(fieldName, InstanceBindFlags));
            if (field == null)
            {
                throw new MissingFieldException(fieldName);
            }
            // SetValue writes to this instance; a value not assignable to the field's type makes
            // the call throw ArgumentException.
            field.SetValue(instance, value);
        }

        /// <summary>
        /// 获取类型的静态(私有)字段值
        /// </summary>
        /// <param name="type">目标类型</param>
        /// <param name="fieldName">字段名</param>
        /// <returns></returns>
        public static object GetStaticField(Type type, string fieldName)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (fieldName == null)
            {
                throw new ArgumentNullException(nameof(fieldName));
            }

            // Unlike GetField, there is no base-type walk here, so a static field declared only on
            // a base class is reported missing.
            var field = type.GetField(fieldName, StaticBindFlags);
            if (field == null)
            {
                throw new MissingFieldException(fieldName);
            }
            // The target is null because the field is static.
            return field.GetValue(null);
        }

        /// <summary>
        /// 设置类型的静态(私有)字段值(这不是个安全的方法)
        /// </summary>
        /// <param name="type">目标类型</param>
        /// <param name="fieldName">字段名</param>
        /// <param name="value">值</param>
        public static void SetStaticField(Type type, string fieldName, object value)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (fieldName == null)
            {
                throw new ArgumentNullException(nameof(fieldName));
            }
            var field = type.GetField(fieldName, StaticBindFlags);
            if (field == null)
            {
                throw new MissingFieldException(fieldName);
            }
            field.SetValue(null, value);
        }

        /// <summary>
        /// 获取类型的私有或接口属性的值
        /// </summary>
        /// <param name="instance">目标类型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static object GetProperty(object instance, string propertyName)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Uses the same base-type walk as GetField; a missing property is also reported with
            // MissingFieldException.
            var property = GetMember(
                instance.GetType(),
                t => t.GetProperty(propertyName, InstanceBindFlags));
            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }
            // No index arguments are passed, so this reads only ordinary, non-indexed properties.
            return property.GetValue(instance, null);
        }

        /// <summary>
        /// 获取一个委托，用于获取与类型关联的公有或非公有实例属性的值
        /// </summary>
        /// <param name="type">目标类型</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static Func<object, object> GetPropertyGetAccessor(Type type, string propertyName)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Only the given type is searched, without the base-type walk GetProperty uses, so a
            // private property of a base class is not found here.
            var property = type.GetProperty(propertyName, InstanceBindFlags);
            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }
            // nonPublic: true returns the getter even when it is private or internal.
            var getMethod = property.GetGetMethod(nonPublic: true);

            // o
            var pInstance = Expression.Parameter(typeof(object), "o");

            // ((TDeclaringType)o).getMethod()
            var expression = Expression.Convert(
                    Expression.Call(
                        Expression.Convert(pInstance, getMethod.DeclaringType),
                        getMethod),
                    typeof(object));

            // o => ((TDeclaringType)o).getMethod()
            var lambdaExpression = Expression.Lambda<Func<object, object>>(expression,
                                                                            pInstance);
            // Compiling costs more than one reflection call, so the returned delegate pays off
            // when cached and reused. It casts its argument to the declaring type, so an object of
            // another type throws InvalidCastException, and value-type results come back boxed.
            return lambdaExpression.Compile();
        }

        /// <summary>
        /// 设置类型的私有或接口属性的值(这不是个安全的方法)
        /// </summary>
        /// <param name="instance">目标类型</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">值</param>
        public static void SetProperty(object instance, string propertyName, object value)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            var property = GetMember(
                instance.GetType(),
                t => t.GetProperty(propertyName, InstanceBindFlags));

            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }
            // Writes through the setter, including a non-public one; a property with no setter
            // makes SetValue throw ArgumentException.
            property.SetValue(instance, value, null);
        }

        /// <summary>
        /// 获取类的私有或接口静态属性值
        /// </summary>
        /// <param name="type">目标类型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static object GetStaticProperty(Type type, string propertyName)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            var property = type.GetProperty(propertyName, StaticBindFlags);
            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }
            // A null target with no index arguments, so only static, non-indexed properties work.
            return property.GetValue(null, null);
        }

        /// <summary>
        /// 设置类型的私有或接口静态属性值(这不是个安全的方法)
        /// </summary>
        /// <param name="type">目标类型</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">值</param>
        public static void SetStaticProperty(Type type, string propertyName, object value)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            var property = type.GetProperty(propertyName, StaticBindFlags);
            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }
            property.SetValue(null, value, null);
        }

        /// <summary>
        /// 反射调用方法
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object InvokeMethod(object instance, string methodName, object[] parameters)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // The overload is picked from the runtime types of the arguments, not from declared
            // parameter types; see CanMatch.
            return InvokeMethodInternal(instance, instance.GetType(), methodName, parameters);
        }

        /// <summary>
        /// 反射调用方法
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public static object InvokeMethod(object instance, string methodName)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            // An empty type array selects the parameterless overload specifically, so other
            // overloads with the same name cause no ambiguity.
            return InvokeMethodInternal(instance, instance.GetType(), methodName, new object[0], new Type[0]);
        }

        /// <summary>
        /// 反射调用方法(适用于方法重载)
        /// <remarks>如果无参, 将参数置null, 参数类型置为new Type[0]</remarks>
        /// </summary>
        /// <param name="instance">类实例</param>
        /// <param name="methodName">方法名</param>
        /// <param name="parameters">传给方法的参数集合</param>
        /// <param name="parameterTypes">参数的类型</param>
        public static object InvokeMethod(object instance, string methodName, object[] parameters, Type[] parameterTypes)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            return InvokeMethodInternal(instance, instance.GetType(), methodName, parameters, parameterTypes);
        }

        /// <summary>
        /// 反射调用静态方法
        /// </summary>
        /// <param name="type">类的Type</param>
        /// <param name="methodName">静态方法名</param>
        /// <param name="parameters">参数集合</param>
        /// <returns></returns>
        public static object InvokeStaticMethod(Type type, string methodName, object[] parameters)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            // A null instance tells InvokeMethodInternal to search static methods.
            return InvokeMethodInternal(null, type, methodName, parameters);
        }

        /// <summary>
        /// 反射调用静态方法
        /// </summary>
        /// <param name="type">类的Type</param>
        /// <param name="methodName">静态方法名</param>
        /// <returns></returns>
        public static object InvokeStaticMethod(Type type, string methodName)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            return InvokeMethodInternal(null, type, methodName, new object[0], new Type[0]);
        }

        /// <summary>
        /// 反射调用静态方法(适用于方法重载)
        /// </summary>
        /// <param name="type">类的Type</param>
        /// <param name="methodName">静态方法名</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="parameterTypes">参数的类型</param>
        /// <returns></returns>
        public static object InvokeStaticMethod(Type type, string methodName, object[] parameters, Type[] parameterTypes)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            return InvokeMethodInternal(null, type, methodName, parameters, parameterTypes);
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this method rather than into it.
        /// </summary>
        [DebuggerStepThrough]
        private static object InvokeMethodInternal(object instance, Type type, string methodName, object[] parameters)
        {
            if (methodName == null)
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Gathers candidates from the given type and each of its base types. Each type is
            // queried with DeclaredOnly, so it contributes only its own methods. The
            // base-definition test keeps only the declaration that introduces a virtual method.
            // For example, if B overrides A.Foo(int), A.Foo's base definition is declared on A, so
            // it is kept. B.Foo's base definition is also on A rather than B, so it is dropped,
            // leaving one candidate. Invoke still dispatches virtually to B's override.
            MethodInfo[] candidates = GetAllTypesInHierarchy(type)
                                      .SelectMany(t =>
                                                  t.GetMethods((instance == null
                                                                   ? StaticBindFlags
                                                                   : InstanceBindFlags) | BindingFlags.DeclaredOnly))
                                      .Where(x => x.Name == methodName && CanMatch(x, parameters)
                                                  && x.GetBaseDefinition().DeclaringType == x.DeclaringType)
                                      .ToArray();

            if (candidates.Length == 1)
            {
                // Exactly one match is invoked; any exception it throws arrives wrapped in
                // TargetInvocationException.
                return candidates.Single().Invoke(instance, parameters);
            }
            if (candidates.Length == 0)
            {
                throw new MissingMethodException();
            }
            else
            {
                // More than one match remains, for example Foo(object) and Foo(string) both
                // accepting a string argument, or a null argument fitting several reference-type
                // overloads.
                throw new AmbiguousMatchException();
            }
        }

        /// <summary>
        /// 这个方法只是私有方法，请调用 InvokeMethod
        /// </summary>
        [Obsolete("这个方法只是私有方法，请调用 InvokeMethod")]
        public static object InvokeMethodInternal(object instance, Type type, string methodName, object[] parameters,
                                             Type[] parameterTypes)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (methodName == null)
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            //若要调用静态方法, 传instance的值必须为null
            MethodInfo mi;
            // A null instance means a static call, resolved on type alone with exact parameter
            // types; otherwise the lookup starts at instance.GetType() and the type argument is
            // not used.
            if (instance == null)
            {
                // A null parameterTypes array makes GetMethod throw ArgumentNullException.
                mi = type.GetMethod(methodName, StaticBindFlags, null, parameterTypes, null);
            }
            else
            {
                //这里会递归寻找基类子类实例方法
                mi = GetMember(
                instance.GetType(),
                t => t.GetMethod(methodName, InstanceBindFlags, null, parameterTypes, null));
            }
            if (mi == null)
            {
                throw new MissingMethodException(methodName);
            }
            // The arguments must agree with the resolved signature in count and type, otherwise
            // Invoke throws TargetParameterCountException or ArgumentException.
            return mi.Invoke(instance, parameters);
        }

        /// <summary>
        /// 检查方法和参数列表类型是否一致
        /// </summary>
        private static bool CanMatch(MethodInfo method, object[] parameters)
        {
            ParameterInfo[] methodParameters = method.GetParameters();

            // Counts must be equal, so optional parameters must be supplied explicitly and a
            // params parameter needs an actual array argument.
            if (methodParameters.Length != parameters.Length)
            {
                return false;
            }

            for (var i = 0; i < methodParameters.Length; i++)
            {
                object parameter = parameters[i];
                ParameterInfo methodParameter = methodParameters[i];

                if (parameter == null)
                {
                    // A null argument rules the method out only for non-nullable value types.
                    if (methodParameter.ParameterType.IsValueType
                        && Nullable.GetUnderlyingType(methodParameter.ParameterType) == null)
                    {
                        return false;
                    }
                }
                else if (!methodParameter.ParameterType.IsInstanceOfType(parameter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first non-null result of func, trying type and then each base type in turn,
        /// or null if none in the chain yields one; a match on a derived type shadows any on its
        /// bases.
        /// </summary>
        private static T GetMember<T>(Type type, Func<Type, T> func)
            where T : MemberInfo
        {
            T member = default(T);
            while (type != null)
            {
                member = func(type);
                if (member != null)
                {
                    break;
                }
                type = type.BaseType;
            }
            return member;
        }

        /// <summary>
        /// Lazily yields the type itself, then each base type, ending at the first type whose
        /// BaseType is null, such as object or an interface.
        /// </summary>
        private static IEnumerable<Type> GetAllTypesInHierarchy(Type type)
        {
            while (type != null)
            {
                yield return type;
                type = type.BaseType;
            }
        }
    }
}
