/*
 * Reflection helpers. Create builds and compiles a constructor call for a type. The Try methods
 * return the first generic argument of an interface matched by name, which must be implemented
 * once or introduced once above a base type. The save-info variant first requires the type to be
 * assignable to ISavable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Sytazo.Paint
{
	internal static class TypeExtension
	{
		public static T Create<T>(this Type type)
		{
			// A new expression is compiled on every call; the type needs a parameterless
			// constructor, and the result must be convertible to T.
			return Expression.Lambda<Func<T>>(Expression.New(type)).Compile()();
		}

		public static Boolean TryGetInterfaceGenericType(this Type type, Type interfaceType, out Type genericType)
		{ // 判断是否为接口的泛型派生类，该接口类型必须唯一，基类必须为泛型类，否则视为失败
			// Matching uses the simple name only, so every generic version of the interface
			// matches, such as both I<A> and I<B>.
			var matchInterfaces = type.GetInterfaces().Where(i => i.Name.Equals(interfaceType.Name)).ToList();

			if (!matchInterfaces.Any())
			{ // 第一步：确保接口不为<value>null</value>。
				genericType = null;
				return false;
			}

			if (matchInterfaces.Count == 1)
			{ // 第二步：一个实现只可能实现某个接口的一个版本，但不确保没有多个支持泛型的实现。
				genericType = matchInterfaces.First().GenericTypeArguments.FirstOrDefault();
				return true;
			}

			// 若不止存在一个接口完全匹配的实现，因为派生的实现可以部分重写也可以完全重写，除非完全重写，否则表象为重复实现相同的接口，不论是否改变接口类型。
			for (var currentType = type.BaseType; currentType != null; currentType = currentType.BaseType)
			{
				// Walking up the hierarchy removes the versions a base type already implements.
				// Example: C declares I<B> and its base B declares I<A>, so only I<B> remains.
				foreach (var interfaceRemoving in currentType.GetInterfaces().Where(i => i.Name.Equals(interfaceType.Name)).ToList())
				{
					matchInterfaces.Remove(interfaceRemoving);
				}

				if (matchInterfaces.Count <= 1)
					break;
			}

			if (matchInterfaces.Count == 1)
			{ // 第三步：不论是否存在BaseType或存在的BaseType已排除掉满足条件的接口。
				genericType = matchInterfaces.First().GenericTypeArguments.FirstOrDefault();
				return true;
			}

			// 未知情况
			genericType = null;
			return false;
		}

		public static Boolean TryGetSaveInfoType(this Type type, Type interfaceType, out Type saveInfoType)
		{
			if (!typeof(Storage.ISavable).IsAssignableFrom(type))
			{
				saveInfoType = null;
				return false;
			}

			return TryGetInterfaceGenericType(type, interfaceType, out saveInfoType);
		}
	}
}
