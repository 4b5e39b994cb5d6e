using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Sytazo.Windows;

namespace Sytazo.Paint {
    /// <summary>
    /// Contains a series static methods to ensure the running status for some required conditions.
    /// </summary>
    public static class Ensure {
        /// <summary>
        /// Throws ArgumentNullException if the specified value is a null object.
        /// </summary>
        [DebuggerStepThrough]
        public static void ArgumentIsNotNull<T>(Expression<Func<T>> arguementNameExpression) where T : class {
            // Compiles and runs the expression on every call, which costs far more than a plain
            // null check.
            if(arguementNameExpression.Compile()() == null) {
                throw new ArgumentNullException(arguementNameExpression.BodyName());
            }
        }

        [DebuggerStepThrough]
        public static IEnforceResult That(bool conditionSatisfied) {
            return new EnforceResult(conditionSatisfied);
        }

        private static string GetMemberName<T>(Expression<Func<T>> memberExpression) {
            // Works only when the expression body is a member access; any other shape throws
            // InvalidCastException.
            return ((MemberExpression) memberExpression.Body).Member.Name;
        }
    }

    internal class EnforceResult : IEnforceResult {
        public EnforceResult(bool result) {
            _result = result;
        }

        [DebuggerStepThrough]
        public void OtherwiseThrow(Exception exception) {
            // The exception is built by the caller even when the condition holds.
            if(!_result) throw exception;
        }

        private readonly bool _result;
    }
}
