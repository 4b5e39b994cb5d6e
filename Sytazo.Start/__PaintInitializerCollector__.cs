using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    /// <summary>
    /// The collector Sytazo.Paint.Framework's PaintInitializationManager looks for by name in the assemblies on the call stack when a
    /// board is created; the board is created in this assembly, so this one is found, and it hands on to Sytazo.Paint's.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class __PaintInitializerCollector__ : IPaintInitializerCollector
    {
        public IEnumerable<Func<IPaintInitializer>> Collect(IPaintInitializerCollectionContext context)
        {
            var paint = typeof(UndoRedoServiceExtensions).Assembly.GetType(typeof(__PaintInitializerCollector__).FullName, true);
            return ((IPaintInitializerCollector)Activator.CreateInstance(paint)).Collect(context);
        }
    }
}
