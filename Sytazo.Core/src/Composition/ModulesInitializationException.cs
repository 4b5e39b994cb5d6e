/*
 * Collects the exceptions of failed module initializations, one per module. It then throws them
 * together as one AggregateException whose inner exceptions are the collected ones. The map from
 * module to exception stays on ModuleExceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Sytazo.Composition
{
    /// <summary>
    /// 模块的初始化异常。当通过模块依赖功能检视模块失败时，尝试初始化带有异常的模块。
    /// </summary>
    public partial class ModulesInitializationException : AggregateException
    {
        public class Builder
        {
            /// <summary>
            /// Dictionary.Add throws ArgumentException if the same module is appended twice.
            /// </summary>
            private readonly Dictionary<IModule, Exception> _exceptions = new Dictionary<IModule, Exception>();

            public void Append(IModule module, Exception exception)
            {
                if (module == null)
                {
                    throw new ArgumentNullException(nameof(module));
                }

                _exceptions.Add(module, exception ?? throw new ArgumentNullException(nameof(exception)));
            }

            [DebuggerStepThrough]
            public void ThrowsIfExceptionsAny(string message)
            {
                // Nothing is thrown when no exception was appended, so callers can call this
                // without checking.
                if (_exceptions.Any())
                {
                    throw new ModulesInitializationException(message, _exceptions);
                }
            }
        }

        /// <summary>
        /// The dictionary is stored as passed, not copied, so the values handed to the base
        /// constructor match ModuleExceptions when it is created.
        /// </summary>
        public ModulesInitializationException(string message, Dictionary<IModule, Exception> moduleExceptions)
            : base(message, moduleExceptions.Values)
        {
            ModuleExceptions = moduleExceptions;
        }

        /// <summary>
        /// 模块 和对应的初始化异常的键值对集合。
        /// </summary>
        public Dictionary<IModule, Exception> ModuleExceptions { get; }
    }
}
