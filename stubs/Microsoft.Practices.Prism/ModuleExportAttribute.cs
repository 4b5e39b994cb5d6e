// Stand-in for Prism's MEF module export (Microsoft.Practices.Prism.MefExtensions.Modularity) and its module
// contract (Microsoft.Practices.Prism.Modularity.IModule): a module class is exported to MEF under IModule, with
// its name and the names of the modules it depends on as export metadata. Ordering and initializing the
// modules is the host's work (Sytazo.Foundation's ModuleManager).
using System;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    using Microsoft.Practices.Prism.Modularity;

    /// <summary>
    /// The metadata view of a <see cref="ModuleExportAttribute"/>.
    /// </summary>
    public interface IModuleExport
    {
        string ModuleName { get; }

        string[] DependsOnModuleNames { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        /// <summary>
        /// The module is named after its type.
        /// </summary>
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; }

        /// <summary>
        /// Names of the modules to initialize before this one.
        /// </summary>
        public string[] DependsOnModuleNames { get; set; }
    }
}
