/*
 * Argument guards for callers: a null check that names the argument from a lambda expression, a
 * per-item null check over lists, and That(bool), whose result throws the caller's exception only
 * when the condition was false. DebuggerStepThrough keeps the debugger from stepping into these
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework {
    internal class EnforceResult : IEnforceResult {
        private readonly bool _isSatisfied;
        public EnforceResult(bool result) {
            _isSatisfied = result;
        }

        /// <summary>
        /// The exception is built by the caller before this check, so it is created even when the
        /// condition holds.
        /// </summary>
        [DebuggerStepThrough]
        public void OtherwiseThrow(Exception exception) {
            if(_isSatisfied) return;
            throw exception;
        }
    }

    public static class Ensure {
        [DebuggerStepThrough]
        public static void ArgumentIsNotNull<T>(Expression<Func<T>> arguementNameExpression)
            where T : class {
            // The expression is compiled and run on every call to read the current value.
            if (arguementNameExpression.Compile().Invoke() == null) {
                throw new ArgumentNullException(GetMemberName(arguementNameExpression));
            }
        }

        [DebuggerStepThrough]
        public static void ItemIsNotNull<T>(IList<T> list, string paramName = "") where T : class
        {
            // Checks items in index order and throws on the first null; an empty list passes.
            for (var i = 0; i < list.Count; i++) {
                if (list[i] == null) {
                    // The index in the message and in Data is zero-based.
                    var ex = new ArgumentException(string.Format("集合中第 {0} 个元素为 null", i), paramName);
                    ex.Data["为空的项"] = i;
                    ex.Data["ArgumentName"] = paramName;
                    throw ex;
                }
            }
        }

        [DebuggerStepThrough]
        public static IEnforceResult That(bool conditionSatisfied)
        {
            return new EnforceResult(conditionSatisfied);
        }

        private static string GetMemberName<T>(Expression<Func<T>> memberExpression) {
            // The body must be a member access, such as a lambda reading a captured local or a
            // field; any other shape throws InvalidCastException, which only happens once the
            // value is already known to be null.
            return ((MemberExpression)memberExpression.Body).Member.Name;
        }
    }
}
