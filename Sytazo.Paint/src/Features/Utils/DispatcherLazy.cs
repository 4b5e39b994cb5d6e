/*
 * Creates a value on the first read of Value and keeps it for the life of the object; that read
 * must happen on the thread that created the object. The synchronous factory is wrapped in a
 * completed Task and Value takes its Result. The value is held in a Boxed wrapper so that a null
 * result still counts as created.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Utils
{
    internal class DispatcherLazy<T> : DispatcherObject
    {
        private readonly Func<Task<T>> valueFactory;

        private readonly DispatcherLazyCreationMode mode;

        public DispatcherLazy([NotNull] Func<T> valueFactory, DispatcherLazyCreationMode mode = DispatcherLazyCreationMode.None)
        {
            if (valueFactory is null)
                throw new ArgumentNullException(nameof(valueFactory));
            if (!Enum.IsDefined(typeof(DispatcherLazyCreationMode), mode))
                throw new InvalidEnumArgumentException(nameof(mode), (int)mode, typeof(DispatcherLazyCreationMode));

            // Task.FromResult receives an already computed value, so the factory runs when the
            // wrapper is invoked. An exception from the factory therefore propagates directly, not
            // wrapped in an AggregateException by Result.
            this.valueFactory = () => Task.FromResult(valueFactory());
            this.mode = mode;
        }

        public T Value
        {
            get
            {
                if (boxed == null)
                {
                    boxed = new Boxed(CreateValue().Result);
                }

                return boxed.Value;
            }
        }

        #region 延迟值的生成

        private Boxed boxed;
        private Task<T> CreateValue()
        {
            var valueFactory = this.valueFactory;

            switch (mode)
            {
                case DispatcherLazyCreationMode.None:
                case DispatcherLazyCreationMode.CurrentThreadOnly:
                    // Throws InvalidOperationException when called from a thread other than the
                    // one that created the object; both defined modes behave the same here.
                    VerifyAccess();
                    return valueFactory();
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), "无效的 DispatcherLazyCreationMode 参数。");
            }
        }

        private class Boxed
        {
            internal Boxed(T value)
            {
                Value = value;
            }

            internal T Value;
        }

        #endregion
    }
}
