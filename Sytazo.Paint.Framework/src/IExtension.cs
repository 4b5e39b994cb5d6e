namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Marks every extension type, whatever it extends.
    /// </summary>
    public interface IExtension
    {
    }

    /// <summary>
    /// Contravariant in T, so an IExtension&lt;Base&gt; can be used where an
    /// IExtension&lt;Derived&gt; is expected.
    /// </summary>
    public interface IExtension<in T> : IExtension where T : IExtensible<T>
    {
        void Attached(T owner);

        void Detached(T owner);
    }
}
