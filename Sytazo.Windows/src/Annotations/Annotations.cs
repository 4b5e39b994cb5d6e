/*
 * Declares marker attributes for nullability, side-effect-free methods, members used without a
 * direct reference, methods that raise PropertyChanged and delegate parameters called only during
 * the call. They hold no logic; NotifyPropertyChangedInvocatorAttribute is the only one that keeps
 * a value.
 */
namespace Sytazo.Windows.Annotations;

/// <summary>标记值不会为 null。</summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
public sealed class NotNullAttribute : Attribute
{
}

/// <summary>标记值可能为 null。</summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
public sealed class CanBeNullAttribute : Attribute
{
}

/// <summary>标记方法没有副作用。</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PureAttribute : Attribute
{
}

/// <summary>标记成员虽未被直接引用，但会被使用（例如通过反射）。</summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}

/// <summary>标记方法用于引发 PropertyChanged 事件。</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
{
    /// <summary>
    /// Leaves ParameterName null.
    /// </summary>
    public NotifyPropertyChangedInvocatorAttribute()
    {
    }

    /// <summary>
    /// Keeps the given name in ParameterName as passed, null included.
    /// </summary>
    public NotifyPropertyChangedInvocatorAttribute(string parameterName) => ParameterName = parameterName;

    public string? ParameterName { get; }
}

/// <summary>标记委托参数只在方法执行期间被调用。</summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : Attribute
{
}
