using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;

namespace Sytazo.EasiNote.Foundation
{
    /// <summary>
    /// Finds the plug-ins the way their attributes say: MEF composes the [ModuleExport] modules and the
    /// [UtilitiesExport] utilities of a catalog (the program's assembly and the assemblies beside it), and the
    /// modules are initialized so that each comes after the modules named in its DependsOnModuleNames.
    /// </summary>
    public class ModuleManager
    {
        /// <summary>
        /// The parts that modules bring in through <see cref="ChildModuleEngine"/>.
        /// </summary>
        internal static AggregateCatalog ChildCatalog { get; } = new AggregateCatalog();

        /// <summary>
        /// The program's container of the parts that modules bring in.
        /// </summary>
        public static CompositionContainer Container { get; } = new CompositionContainer(ChildCatalog, true);

        private readonly CompositionContainer _container;

        public ModuleManager(ComposablePartCatalog catalog)
        {
            _container = new CompositionContainer(catalog);
        }

        /// <summary>
        /// The program's own assembly and every dll in its folder (where the plug-in assemblies are put), by name.
        /// </summary>
        public static ComposablePartCatalog CreateCatalog(System.Reflection.Assembly program, string folder)
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(program));
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(file => file, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    var assemblyCatalog = new AssemblyCatalog(file);
                    _ = assemblyCatalog.Parts.Count();
                    catalog.Catalogs.Add(assemblyCatalog);
                }
                catch (Exception exception) when (exception is BadImageFormatException || exception is IOException
                                                  || exception is TypeLoadException || exception is System.Reflection.ReflectionTypeLoadException)
                {
                    // Not a .NET assembly, or one whose types or references cannot be loaded here: it holds no plug-in.
                }
            }
            return catalog;
        }

        /// <summary>
        /// The modules in the order they are to be initialized: discovery order, except that a module comes after
        /// those it depends on.
        /// </summary>
        /// <exception cref="InvalidOperationException">A module depends on a module that is not there, or modules
        /// depend on each other in a cycle.</exception>
        public IList<Lazy<IModule, IModuleExport>> GetModules()
        {
            var modules = _container.GetExports<IModule, IModuleExport>().ToList();
            var byName = new Dictionary<string, Lazy<IModule, IModuleExport>>();
            foreach (var module in modules)
            {
                byName[module.Metadata.ModuleName] = module;
            }

            var ordered = new List<Lazy<IModule, IModuleExport>>();
            var visiting = new HashSet<string>();
            void Visit(Lazy<IModule, IModuleExport> module)
            {
                var name = module.Metadata.ModuleName;
                if (ordered.Contains(module))
                {
                    return;
                }
                if (!visiting.Add(name))
                {
                    throw new InvalidOperationException("Modules depend on each other in a cycle through " + name + ".");
                }
                foreach (var dependency in module.Metadata.DependsOnModuleNames ?? new string[0])
                {
                    if (!byName.TryGetValue(dependency, out var required))
                    {
                        throw new InvalidOperationException("Module " + name + " depends on " + dependency + ", which is not there.");
                    }
                    Visit(required);
                }
                visiting.Remove(name);
                ordered.Add(module);
            }
            foreach (var module in modules)
            {
                Visit(module);
            }
            return ordered;
        }

        /// <summary>
        /// Creates and initializes every module, in dependency order.
        /// </summary>
        /// <exception cref="InvalidOperationException">As <see cref="GetModules"/>; then no module is initialized.</exception>
        public void InitializeModules()
        {
            foreach (var module in GetModules())
            {
                module.Value.Initialize();
            }
        }

        /// <summary>
        /// The [UtilitiesExport] utilities, with their type and kind.
        /// </summary>
        public IList<Lazy<UtilitiesBase, IUtilitiesMetadata>> GetUtilities()
        {
            return _container.GetExports<UtilitiesBase, IUtilitiesMetadata>().ToList();
        }
    }
}
