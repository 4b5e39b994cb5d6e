/*
 * Argument guards. That wraps a condition in an EnforceResult, whose OtherwiseThrow throws the
 * supplied exception only when the condition was false, as in Ensure.That(count >
 * 0).OtherwiseThrow(new ArgumentException()). The exception is built by the caller even when
 * nothing is thrown. ArgumentIsNotNull reads a value through a lambda and reports the member's
 * name on null.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Sytazo.Paint
{
    public static class Ensure
    {
        /// <summary>
        /// 确保条件满足，不满足则抛出异常
        /// </summary>
        [DebuggerStepThrough]
        public static IEnforceResult That(bool conditionSatisfied) {
            return new EnforceResult(conditionSatisfied);
        }

        /// <summary>
        /// 确保给定的元素不能为null
        /// </summary>
        /// <typeparam name="T">元素类型</typeparam>
        /// <param name="arguementNameExpression">检查的表达式</param>
        /// <exception cref="ArgumentNullException">元素为null</exception>
        [DebuggerStepThrough]
        public static void ArgumentIsNotNull<T>(Expression<Func<T>> arguementNameExpression) where T : class
        {
            // Compiles and runs the lambda on every call to read the current value.
            if (arguementNameExpression.Compile().Invoke() == null)
            {
                throw new ArgumentNullException(GetMemberName(arguementNameExpression));
            }
        }

        /// <summary>
        /// 获取当前执行对象的名称
        /// </summary>
        private static string GetMemberName<T>(Expression<Func<T>> memberExpression)
        {
            // The lambda body must be a member access, so () => name reports "name"; any other
            // body, such as a method call, throws InvalidCastException here instead.
            return ((MemberExpression)memberExpression.Body).Member.Name;
        }
    }

    internal class EnforceResult : IEnforceResult
    {
        public EnforceResult(bool result)
        {
            _result = result;
        }

        [DebuggerStepThrough]
        public void OtherwiseThrow(Exception exception)
        {
            if (!_result)
                throw exception;
        }

        private readonly bool _result;
    }
}
