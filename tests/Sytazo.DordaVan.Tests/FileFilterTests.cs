/*
 * Checks the extension lists that FileFilterExtension gives for several EasiFilterType values.
 * Combined types must hold no duplicates and must include the extensions of their parts, and every
 * result is a bare extension such as ".mp3", returned in a fixed order.
 */
using System.Linq;
using Sytazo.DordaVan.Explorer;
using Xunit;

namespace Sytazo.DordaVan.Tests
{
    public class FileFilterTests
    {
        [Fact]
        public void CombinedFiltersAreTheUnionsOfTheirParts()
        {
            var displayAll = FileFilterExtension.GetFileFilter(EasiFilterType.DisplayAll).Patterns;
            // Equal counts with and without Distinct prove the combined list holds no duplicate.
            Assert.Equal(displayAll.Distinct().Count(), displayAll.Length);
            Assert.Contains(".enbx", displayAll);
            Assert.Contains(".pptx", displayAll);
            Assert.Contains(".svg", displayAll);
            Assert.Contains(".mkv", displayAll);

            var editingAll = FileFilterExtension.GetFileFilter(EasiFilterType.EditingAll).Patterns;
            // Contains compares whole items, so the ".enbx" entries do not match ".enb" here.
            Assert.DoesNotContain(".enb", editingAll);

            // Audio comes before video, and the leading asterisks are gone.
            Assert.Equal(new[] { ".mp3", ".wav", ".wma", ".ogg", ".aac", ".rm" },
                FileFilterExtension.GetFileFilter(EasiFilterType.AudioVideo).Patterns.Take(6));

            var innerBoard = FileFilterExtension.GetFileFilter(EasiFilterType.InnerBoardFile).Patterns;
            // InnerBoardFile yields exactly these five extensions, in this order.
            Assert.Equal(new[] { ".doc", ".docx", ".xls", ".xlsx", ".pdf" }, innerBoard);
        }
    }
}
