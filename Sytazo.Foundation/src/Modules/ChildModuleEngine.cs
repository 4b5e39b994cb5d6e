using System.ComponentModel.Composition.Hosting;
using System.Reflection;

namespace Sytazo.EasiNote.Foundation
{
    /// <summary>
    /// Brings the parts a module's assembly exports (its services, e.g. [Export(typeof(IOfficeDocumentService))])
    /// into the program's container, <see cref="ModuleManager.Container"/>, where other parts can import them.
    /// </summary>
    public class ChildModuleEngine
    {
        private readonly Assembly _assembly;

        public ChildModuleEngine(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// An assembly already brought in is not added twice.
        /// </summary>
        public void Run()
        {
            lock (ModuleManager.ChildCatalog)
            {
                foreach (var catalog in ModuleManager.ChildCatalog.Catalogs)
                {
                    if (catalog is AssemblyCatalog assemblyCatalog && assemblyCatalog.Assembly == _assembly)
                    {
                        return;
                    }
                }
                ModuleManager.ChildCatalog.Catalogs.Add(new AssemblyCatalog(_assembly));
            }
        }
    }
}
