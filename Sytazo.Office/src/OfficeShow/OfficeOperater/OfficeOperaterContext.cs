/*
 * Keeps a process-wide count of open documents for each document type. Every enum value starts at
 * zero, so operators can index it without checking for missing keys.
 */
using Sytazo.Office.OfficeShow.Mode;
using System;
using System.Collections.Generic;

namespace Sytazo.Office.OfficeShow.OfficeOperater
{
    class OfficeOperaterContext
    {
        public static Dictionary<OfficeDocumentType, int> OpenDocumentCount;
        static OfficeOperaterContext()
        {
            OpenDocumentCount = new Dictionary<OfficeDocumentType, int>();
            string[] names = Enum.GetNames(typeof(OfficeDocumentType));
            foreach (var name in names)
            {
                OpenDocumentCount.Add((OfficeDocumentType)Enum.Parse(typeof(OfficeDocumentType), name), 0);
            }
        }
    }
}
