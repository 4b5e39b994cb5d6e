/*
 * TypeDetector scans this assembly, hands each found implementation of a watched interface to a
 * callback and keeps it, and initialises IModule types that pass a filter. Modules start after the
 * modules named in their Module attribute, and their failures come out together in one exception.
 * MefContainerAdapter hands a waiting caller the instance that is set later. Initialized is a
 * static list the modules append to, so each test that reads it clears it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sytazo.Composition;
using Xunit;

namespace Sytazo.Core.Tests
{
    public interface IDetectedService
    {
    }

    public class DetectedService : IDetectedService
    {
    }

    public class CompositionTests
    {
        /// <summary>
        /// The module Initialize methods write here. Its order is the order of initialisation.
        /// </summary>
        internal static readonly List<string> Initialized = new List<string>();

        [Fact]
        public void DetectorFindsAnExportedImplementation()
        {
            var detector = new TypeDetector();
            var seen = new List<IDetectedService>();
            // The callback is registered before Detect, so every object found is passed to it.
            detector.OnTypeDetected<IDetectedService>(seen.Add);

            detector.Detect(typeof(CompositionTests).Assembly);

            Assert.IsType<DetectedService>(Assert.Single(seen));
            // The callback and GetDetectedObjects give the same instance, so one object was made.
            Assert.Same(seen[0], detector.GetDetectedObjects<IDetectedService>().Single());
        }

        [Fact]
        public void ModulesStartAfterTheirDependencies()
        {
            Initialized.Clear();
            var detector = new TypeDetector();
            // SecondModule is declared first but names FirstModule in its Module attribute, so
            // FirstModule must be initialised first.
            detector.StartWatchingOnNewModules(t => t == typeof(SecondModule) || t == typeof(FirstModule));

            detector.Detect(typeof(CompositionTests).Assembly);

            Assert.Equal(new[] { nameof(FirstModule), nameof(SecondModule) }, Initialized);
        }

        [Fact]
        public void ModulesDetectedBeforeWatchingPassTheFilter()
        {
            Initialized.Clear();
            var detector = new TypeDetector();
            detector.Detect(typeof(CompositionTests).Assembly);

            // Modules found before watching starts are still offered to the filter. Only
            // FirstModule passes, so SecondModule does not run.
            detector.StartWatchingOnNewModules(t => t == typeof(FirstModule));

            Assert.Equal(new[] { nameof(FirstModule) }, Initialized);
        }

        [Fact]
        public void ModuleFailuresAreReportedTogether()
        {
            var detector = new TypeDetector();
            // The failing module's exception does not escape alone. Detect throws one exception
            // that maps each module instance to its exception.
            detector.StartWatchingOnNewModules(t => t == typeof(FailingModule));

            var error = Assert.Throws<ModulesInitializationException>(() => detector.Detect(typeof(CompositionTests).Assembly));

            Assert.IsType<FailingModule>(error.ModuleExceptions.Keys.Single());
            Assert.Equal("failed", error.InnerExceptions.Single().Message);
        }

        [Fact]
        public async Task ContainerHandsAwaitersTheInstanceSetLater()
        {
            var container = new MefContainerAdapter();
            // The task asked for before any Set stays pending. In the meantime Get throws
            // ExportNotFoundException.
            var waiting = container.GetAsync<IDetectedService>();
            Assert.Throws<ExportNotFoundException>(() => container.Get<IDetectedService>());

            // Setting the factory completes the waiting task. Get returns that same instance, so
            // the factory's result is kept.
            container.Set<IDetectedService>(() => new DetectedService());

            var service = await waiting;
            Assert.Same(service, container.Get<IDetectedService>());
        }

        /// <summary>
        /// The dependency is named by its full type name, with '+' before the nested class name.
        /// </summary>
        [Module(new[] { "Sytazo.Core.Tests.CompositionTests+FirstModule" })]
        public class SecondModule : IModule
        {
            public void Initialize() => Initialized.Add(nameof(SecondModule));
        }

        public class FailingModule : IModule
        {
            public void Initialize() => throw new InvalidOperationException("failed");
        }

        public class FirstModule : IModule
        {
            public void Initialize() => Initialized.Add(nameof(FirstModule));
        }
    }
}
