/*
 * Registry that maps interface types to factories. It registers a parameterless or a single-object
 * factory, optionally flagged onlyInstance, creates instances from arguments and unregisters by
 * type.
 */
using System;
using System.Windows;
using Sytazo.Documents;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IInterfaceCreator
    {
        TInterface GetInterfaceInstance<TInterface>(params object[] args);

        void RegisterInterfaceInstance<TInterface>(Func<TInterface> func, bool onlyInstance = false);

        void RegisterInterfaceInstance<TInterface>(Func<object, TInterface> func, bool onlyInstance = false);

        void UnregisterInterfaceInstance<TInterface>();
    }
}
