/*
 * Checks how Office and WPS installs are detected from registry keys, by writing keys into Mono's
 * file-backed registry and asserting what OfficeVerification reports. The static constructor sets
 * MONO_REGISTRY_PATH to a fresh folder before any test reaches the registry. xUnit builds a new
 * instance for each test, and Dispose deletes the whole SOFTWARE tree afterwards, so every test
 * starts from an empty store. Detect folds the boolean and the out version into one string, so a
 * miss shows as "none:" followed by whatever version came back.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Xunit;

namespace Sytazo.Office.Tests
{
    /// <summary>
    /// Runs against Mono's own registry, a store of files that MONO_REGISTRY_PATH moves into a temporary folder;
    /// on Windows the tests would write into the machine's registry, so they only run under Mono.
    /// </summary>
    public class OfficeVerificationTests : IDisposable
    {
        /// <summary>
        /// The trailing backslash lets a version subkey such as 12.0\Common\InstallRoot be appended
        /// directly.
        /// </summary>
        private const string Office = @"SOFTWARE\Microsoft\Office\";

        /// <summary>
        /// The GUID gives each run its own registry files. The same folder also holds the WPS
        /// install root that one test creates.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));

        static OfficeVerificationTests()
        {
            // Runs once, before the first test touches the type, so every registry call in the
            // class goes to files under Folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when SOFTWARE is absent, for example when
            // a test wrote no key. Deleting SOFTWARE removes both the Office and the Kingsoft
            // keys.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
        }

        private static void SetValue(string key, string name, string value)
        {
            // CreateSubKey opens the key if it exists and otherwise creates it along with any
            // missing parents.
            using (var subKey = Registry.LocalMachine.CreateSubKey(key))
            {
                subKey.SetValue(name, value);
            }
        }

        private static string Detect()
        {
            string version;
            // On a miss an empty or null version gives "none:", so asserting exactly "none:" also
            // checks that no version leaks out.
            return OfficeVerification.IsInstall(out version) ? version : "none:" + version;
        }

        [MonoFact]
        public void TheNewestInstalledOfficeIsReported()
        {
            // The store is still empty, so nothing is found.
            Assert.Equal("none:", Detect());

            SetValue(Office + @"12.0\Common\InstallRoot", "Path", @"C:\Office12\");
            Assert.Equal("office2007", Detect());

            SetValue(Office + @"14.0\Common\InstallRoot", "Path", @"C:\Office14\");
            SetValue(Office + @"15.0\Common\InstallRoot", "Path", @"C:\Office15\");
            // 14.0 and 15.0 are both present and the highest one wins.
            Assert.Equal("office2013", Detect());

            // 2016 may register its path under PowerPoint only.
            SetValue(Office + @"16.0\PowerPoint\InstallRoot", "Path", @"C:\Office16\");
            Assert.Equal("office2016", Detect());
        }

        [MonoFact]
        public void Office2003IsReportedUnderItsOwnName()
        {
            SetValue(Office + @"11.0\Common\InstallRoot", "Path", @"C:\Office11\");
            Assert.Equal("office2003", Detect());
        }

        [MonoFact]
        public void AKeyWithoutItsPathValueDoesNotCountButOffice365IsFoundByItsId()
        {
            SetValue(Office + @"15.0\Common\InstallRoot", "Other", "x");
            // The InstallRoot key exists but holds only "Other", not "Path", so it is not counted.
            Assert.Equal("none:", Detect());

            SetValue(Office + @"Common", "MID", "{365}");
            // The MID value under Office\Common is enough on its own, with no version key carrying
            // a Path.
            Assert.Equal("office 365", Detect());
        }

        [MonoFact]
        public void ASpecificPowerPointVersionIsLookedUpByItsOwnKey()
        {
            SetValue(Office + @"14.0\Common\InstallRoot", "Path", @"C:\Office14\");
            // Only the 14.0 key exists, so 2010 is found and 2013 is not.
            Assert.True(OfficeVerification.IsInstallSpecificVersionOffice(PowerPointVersion.PowerPoint2010));
            Assert.False(OfficeVerification.IsInstallSpecificVersionOffice(PowerPointVersion.PowerPoint2013));
        }

        [MonoFact]
        public void WpsCountsOnlyWhenItsPresentationProgramIsOnDisk()
        {
            string root = Path.Combine(Folder, "wps");
            // The registry value gives the install root. The test expects detection to stay false
            // until office6\wpp.exe exists under that root.
            SetValue(@"SOFTWARE\Kingsoft\Office\6.0\common\", "InstallRoot", root);
            Assert.False(OfficeVerification.IsInstallWpsPpt());

            Directory.CreateDirectory(Path.Combine(root, "office6"));
            File.WriteAllText(Path.Combine(root, "office6", "wpp.exe"), "");
            Assert.True(OfficeVerification.IsInstallWpsPpt());
        }
    }

    /// <summary>
    /// A test that needs Mono's registry; it is skipped on any other runtime.
    /// </summary>
    public sealed class MonoFactAttribute : FactAttribute
    {
        public MonoFactAttribute()
        {
            // Type.GetType returns null unless the Mono runtime is loaded. Setting Skip makes
            // xUnit report the test as skipped instead of running it.
            if (Type.GetType("Mono.Runtime") == null)
            {
                Skip = "Needs Mono's file-backed registry.";
            }
        }
    }
}
