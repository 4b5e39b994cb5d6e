/*
 * Prism module exported through MEF; on initialization it runs a ChildModuleEngine over its own
 * assembly.
 */
using System.Reflection;
using Sytazo.EasiNote.Foundation;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace Sytazo.EasiNote.Office
{
    [ModuleExport(typeof(OfficeModule))]
    public class OfficeModule : ModuleBase
    {
        public override void Initialize()
        {
            new ChildModuleEngine(Assembly.GetExecutingAssembly()).Run();
        }
    }
}
