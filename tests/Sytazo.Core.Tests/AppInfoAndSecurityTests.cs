/*
 * Checks that AppInfo reads the assembly attributes declared at the top of this file, that
 * CachePool calls its factory once for each key, and that the MD5 and SHA-1 helpers give the
 * standard digests of "abc" for both text and a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Sytazo.Cache;
using Sytazo.Security;
using Xunit;

[assembly: AssemblyCompany("Core Tests Company")]
[assembly: Sytazo.AssemblyInfo("Channel", "beta")]

namespace Sytazo.Core.Tests
{
    public class AppInfoAndSecurityTests
    {
        [Fact]
        public void AppInfoReadsTheAssemblyAttributes()
        {
            // It reads this test assembly, so the company and the Channel attribute declared above
            // are what it finds.
            IAppInfo info = new AppInfo(typeof(AppInfoAndSecurityTests).Assembly);

            Assert.Equal("Core Tests Company", info.Company);
            // A missing attribute gives null, but a missing key in the indexer throws.
            Assert.Null(info.CopyRight);
            Assert.Equal("beta", info["Channel"]);
            Assert.Throws<KeyNotFoundException>(() => info["Missing"]);
        }

        [Fact]
        public void CachePoolCreatesEachValueOnce()
        {
            var calls = 0;
            // The factory counts its calls, so the test can see when a value is served from the
            // pool and not made again.
            var pool = new CachePool<int, string>(x => { calls++; return "v" + x; }, true);

            Assert.Equal("v1", pool[1]);
            Assert.Equal("v1", pool[1]);
            Assert.Equal("v2", pool[2]);
            // Keys 1 and 2 make two calls. The repeated key 1 does not make a third.
            Assert.Equal(2, calls);
        }

        [Fact]
        public void HashesOfTextAndFiles()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");

                // The text and a file with the same bytes give the same lowercase hex digest.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5SecurityUtility.Encrypt32("abc"));
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5SecurityUtility.GetMd5HashFromFile(file));
                Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Md5SecurityUtility.GetSha1HashFromFile(file));
                // A missing file throws, not returning null.
                Assert.Throws<FileNotFoundException>(() => Md5SecurityUtility.GetSha1HashFromFile(file + ".none"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
