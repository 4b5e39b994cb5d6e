// Stand-in for Microsoft.Xaml.Behaviors.Behavior<T> of the Microsoft.Xaml.Behaviors.Wpf package, which
// no registry here serves: a behavior attaches to one object and detaches from it again.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A behavior that attaches to a <see cref="DependencyObject"/> of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The object this behavior is attached to, or null while it is detached.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches to <paramref name="dependencyObject"/> and calls <see cref="OnAttached"/>.
        /// Attaching again to the same object does nothing; attaching to another one while attached throws.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another object.");
            }

            if (!(dependencyObject is T associatedObject))
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {typeof(T).Name}.");
            }

            AssociatedObject = associatedObject;
            OnAttached();
        }

        /// <summary>
        /// Calls <see cref="OnDetaching"/> and detaches from the associated object.
        /// </summary>
        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
