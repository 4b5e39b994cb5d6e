/*
 * Checks Configurator against a temporary file that is unique to each test and deleted in Dispose.
 * Values are written, saved with SaveAsync and read back through a new Configurator on the same
 * file. Numbers are written and read under a culture that uses a decimal comma, and saving removes
 * a key whose value is empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Configuration;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each test instance means no two tests share a file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");

        public void Dispose() => File.Delete(_file);

        [Fact]
        public async Task ValuesSetAndSavedAreReadBack()
        {
            var config = new Configurator(_file);
            config.SetInt32("count", -12);
            // NaN, and a string holding '=', must come back unchanged after saving and reading.
            config.SetDouble("ratio", double.NaN);
            config.SetRect("bounds", new Rect(1.5, 2, 3, 4));
            config.SetString("name", "a=b");
            await config.SaveAsync();

            var read = new Configurator(_file);
            Assert.Equal(-12, read.GetInt32("count"));
            Assert.True(double.IsNaN(read.GetDouble("ratio", 0)));
            Assert.Equal(new Rect(1.5, 2, 3, 4), read.GetRect("bounds", Rect.Empty));
            Assert.Equal("a=b", read.GetString("name"));
            // A key that is not present gives the default that was passed in.
            Assert.Equal(7, read.GetInt32("missing", 7));
        }

        [Fact]
        public void NumbersAreReadBackUnderACommaDecimalCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the decimal separator is a comma. Reading back 1.5 and 2.25 shows the
            // values are not misread, for example 1.5 as 15.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var config = new Configurator(_file);
                config.SetDouble("ratio", 1.5);
                config.SetDecimal("price", 2.25m);

                Assert.Equal(1.5, config.GetDouble("ratio", 0));
                Assert.Equal(2.25m, config.GetDecimal("price"));
            }
            finally
            {
                // The culture is restored in finally so that later tests run under the culture
                // they started with.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task EmptyValueIsDeletedBySaving()
        {
            var config = new Configurator(_file);
            config.SetString("name", "x");
            await config.SaveAsync();

            // Before saving, the empty value is kept in memory and returned in place of the
            // default.
            config.SetString("name", "");
            Assert.Equal("", config.GetString("name", "default"));
            // Saving drops the empty key, so from then on the default comes back, both in memory
            // and from the file.
            await config.SaveAsync();

            Assert.Equal("default", config.GetString("name", "default"));
            Assert.Equal("default", new Configurator(_file).GetString("name", "default"));
        }
    }
}
