// Stand-in for Microsoft.Xaml.Behaviors.Behavior<T> of the Microsoft.Xaml.Behaviors.Wpf package, which
// no registry here serves: the base of a behavior on a DependencyObject of type T. Nothing attaches one.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A behavior for a <see cref="DependencyObject"/> of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The object this behavior is attached to, or null while it is detached.
        /// </summary>
        protected T AssociatedObject { get; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
