/*
 * Reads a member name out of a lambda, so callers can name a property without a string literal.
 */
using System.Linq.Expressions;

namespace Sytazo.Windows;

/// <summary>
/// 表达式树的扩展方法。
/// </summary>
public static class ExpressionExtensions
{
    /// <summary>
    /// 取形如 <c>() => Property</c> 的表达式所访问的属性名。
    /// </summary>
    /// <exception cref="ArgumentException">表达式不是成员访问。</exception>
    public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
    {
        // When T differs from the member type, as with Func<object> over an int property, the body
        // is wrapped in a Convert node. One such layer is removed before the member check.
        var body = propertyExpression.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : propertyExpression.Body;
        return body is MemberExpression member
            ? member.Member.Name
            : throw new ArgumentException("表达式必须是对属性的访问，例如 () => Property。", nameof(propertyExpression));
    }
}
