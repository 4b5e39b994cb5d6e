/*
 * Maps a document type to a new operator bound to the given framer control; the operator's
 * constructor subscribes it to that control's opened event.
 */
using AxDSOFramer;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.OfficeShow.OfficeOperater.Excel;
using Sytazo.Office.OfficeShow.OfficeOperater.PowerPoint;
using Sytazo.Office.OfficeShow.OfficeOperater.Word;

namespace Sytazo.Office.OfficeShow.OfficeOperater
{
    class OfficeOperaterFactory
    {
        public static OfficeOperaterBase GetOfficeOperater(OfficeDocumentType type, AxFramerControl framer)
        {
            OfficeOperaterBase result = null;

            switch (type)
            {
                case OfficeDocumentType.Word:
                    result = new WordOfficeOperater(framer);
                    break;
                case OfficeDocumentType.Excel:
                    result = new ExcelOfficeOperater(framer);
                    break;
                case OfficeDocumentType.PowerPoint:
                    result = new PowerPointOperater(framer);
                    break;
            }

            // Any other type value yields null, so callers must check the result.
            return result;
        }
    }
}
