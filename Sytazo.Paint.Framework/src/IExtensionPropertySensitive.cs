/*
 * Receives changes to IsLocked as boolean value-change arguments.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IExtensionPropertySensitive
    {
        void IsLockedPropertyChanged(ValueChangeEventArgs<bool> args);
    }
}
