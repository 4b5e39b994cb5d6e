/*
 * Compiles small plug-in assemblies at run time with CSharpCodeProvider into a fresh temp folder,
 * then loads them through ModuleManager's catalog and checks the load order and the errors. Each
 * generated module's Initialize, and the generated utility's OnStartUp, appends its name to a list
 * kept in the AppDomain data slot "order", so the test sees the order in which the manager ran
 * them. The constructor creates the folder and resets that list; Dispose deletes the folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Attributes;
using Xunit;

namespace Sytazo.Foundation.Tests
{
    /// <summary>
    /// Plug-in assemblies are compiled into a folder, as they lie beside the program, and found there through MEF.
    /// </summary>
    public class ModuleManagerTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name gives each test instance its own folder, so plug-ins from one
        /// test are never found by another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "foundation-plugins-" + Guid.NewGuid().ToString("N"));

        public ModuleManagerTests()
        {
            Directory.CreateDirectory(_folder);
            // The list is kept in AppDomain data so the compiled plug-ins can reach it by key
            // without referencing the test assembly.
            AppDomain.CurrentDomain.SetData("order", new List<string>());
        }

        public void Dispose()
        {
            // IO and access errors during deletion are swallowed, so cleanup never fails a test.
            try { Directory.Delete(_folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private static List<string> Order => (List<string>)AppDomain.CurrentDomain.GetData("order");

        private const string Usings = @"using System; using System.Collections.Generic; using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity; using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Attributes; using Sytazo.EasiNote.Foundation.Interface;
";

        /// <summary>
        /// Generates one module class exported under its own type, with at most one dependency by
        /// name; for example Module("DrawingModule", "SelectorsModule") puts SelectorsModule in
        /// DependsOnModuleNames.
        /// </summary>
        private static string Module(string name, string dependsOn = null) =>
            "[ModuleExport(typeof(" + name + ")" + (dependsOn == null ? "" : ", DependsOnModuleNames = new[] { \"" + dependsOn + "\" }") + ")]\n" +
            "public class " + name + " : ModuleBase { public override void Initialize() { " +
            "((List<string>)AppDomain.CurrentDomain.GetData(\"order\")).Add(\"" + name + "\"); } }\n";

        /// <summary>
        /// Compiles a plug-in assembly against Foundation and the Prism stand-in into the folder.
        /// </summary>
        private void Plugin(string file, string source)
        {
            // The plug-ins compile against Foundation, the assembly defining Prism's IModule,
            // MEF's composition assembly and System.
            var references = new[]
            {
                typeof(ModuleBase).Assembly.Location,
                typeof(Microsoft.Practices.Prism.Modularity.IModule).Assembly.Location,
                typeof(System.ComponentModel.Composition.ExportAttribute).Assembly.Location,
                "System.dll",
            };
            using (var provider = new CSharpCodeProvider())
            {
                var results = provider.CompileAssemblyFromSource(
                    new CompilerParameters(references, Path.Combine(_folder, file)), Usings + source);
                // If compiling fails, the compiler errors become the assertion message.
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }
        }

        private ModuleManager Manager() =>
            new ModuleManager(ModuleManager.CreateCatalog(typeof(ModuleManagerTests).Assembly, _folder));

        [Fact]
        public void ModulesBesideTheProgramRunAfterWhatTheyDependOnAndUtilitiesAreFound()
        {
            // The dependent module's assembly is found first; a file that is no assembly is passed over.
            Plugin("A.Drawing.dll", Module("DrawingModule", "SelectorsModule") +
                "[UtilitiesExport(typeof(Plot), Type = UtilitiesType.Painting)] [PartCreationPolicy(CreationPolicy.NonShared)]\n" +
                "public class Plot : UtilitiesBase { protected override void OnStartUp() { " +
                "((List<string>)AppDomain.CurrentDomain.GetData(\"order\")).Add(\"Plot\"); } }\n");
            // This assembly holds DrawingModule's dependency together with OfficeModule, which
            // depends on nothing.
            Plugin("B.Selectors.dll", Module("SelectorsModule") + Module("OfficeModule"));
            File.WriteAllText(Path.Combine(_folder, "native.dll"), "not an assembly");

            var manager = Manager();
            manager.InitializeModules();
            // SelectorsModule has to run before DrawingModule because of the dependency, and
            // OfficeModule comes after both.
            Assert.Equal(new[] { "SelectorsModule", "DrawingModule", "OfficeModule" }, Order);

            // Plot is the only exported utility; its metadata carries the class and the Painting
            // type.
            var utility = Assert.Single(manager.GetUtilities());
            Assert.Equal("Plot", utility.Metadata.UtilitiesClass.Name);
            Assert.Equal(UtilitiesType.Painting, utility.Metadata.Type);
            utility.Value.StartUp();
            // Starting the utility ran Plot's OnStartUp, which appended Plot after the modules.
            Assert.Equal("Plot", Order.Last());
        }

        [Fact]
        public void AMissingOrCircularDependencyStopsTheLoadBeforeAnyModuleRuns()
        {
            Plugin("Lonely.dll", Module("DrawingModule", "SelectorsModule"));
            // DrawingModule names SelectorsModule, which no plug-in here exports, so
            // InitializeModules throws and the message names the missing module.
            var missing = Assert.Throws<InvalidOperationException>(() => Manager().InitializeModules());
            Assert.Contains("SelectorsModule", missing.Message);

            // Circle.dll joins Lonely.dll in the same folder, so the catalog now sees
            // DrawingModule → SelectorsModule → PenModule → DrawingModule, a cycle.
            Plugin("Circle.dll", Module("SelectorsModule", "PenModule") + Module("PenModule", "DrawingModule"));
            Assert.Throws<InvalidOperationException>(() => Manager().InitializeModules());
            // Neither failed load ran any Initialize, so the list is still empty.
            Assert.Empty(Order);
        }
    }
}
