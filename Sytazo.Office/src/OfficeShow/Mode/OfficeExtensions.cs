/*
 * Holds the lowercase file extensions, dot included, for the legacy and Open XML formats of three
 * Office document kinds.
 */
namespace Sytazo.Office.OfficeShow.Mode
{
    public class OfficeExtensions
    {
        public const string PPT = ".ppt";

        public const string PPTX = ".pptx";

        public const string DOC = ".doc";

        public const string DOCX = ".docx";

        public const string XLS = ".xls";

        public const string XLSX = ".xlsx";
    }
}
