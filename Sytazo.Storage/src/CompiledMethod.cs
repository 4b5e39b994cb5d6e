using System.Linq.Expressions;
using System.Reflection;

namespace Sytazo.Storage;

/// <summary>
/// 编译得到的成员访问委托，代替反射调用
/// </summary>
internal static class CompiledMethod
{
    /// <summary>
    /// Builds (target, value) => ((T)target).Property = (TProperty)value. A property without a
    /// setter gets a delegate that fails only when it is called.
    /// </summary>
    public static Action<object, object> CreatePropertySetter(PropertyInfo property)
    {
        if (!property.CanWrite)
        {
            return property.SetValue;
        }

        var target = Expression.Parameter(typeof(object), "target");
        var value = Expression.Parameter(typeof(object), "value");
        var assign = Expression.Assign(
            Expression.Property(Expression.Convert(target, property.DeclaringType), property),
            Expression.Convert(value, property.PropertyType));
        return Expression.Lambda<Action<object, object>>(assign, target, value).Compile();
    }
}
