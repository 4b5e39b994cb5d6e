using Microsoft.Practices.Prism.Modularity;

namespace Sytazo.EasiNote.Foundation
{
    /// <summary>
    /// A plug-in module: exported with [ModuleExport], initialized once by the <see cref="ModuleManager"/> after the
    /// modules it depends on.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
        public abstract void Initialize();
    }
}
