using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.IO;
using Sytazo.Office.Interfaces;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Windows;

namespace Sytazo.EasiNote.Office
{
    /// <summary>
    /// Opens an Office file from the toolbar: a PowerPoint deck is imported into new board slides, Word and Excel open
    /// in Sytazo.Office's viewer, through the services that <see cref="OfficeModule"/> brings into the module container.
    /// </summary>
    [UtilitiesExport(typeof(OfficeUtilities), Type = UtilitiesType.Painting)]
    public class OfficeUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            var dialog = new OpenFileDialog { Filter = "Office|*.ppt;*.pptx;*.doc;*.docx;*.xls;*.xlsx" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            var extension = Path.GetExtension(dialog.FileName).ToLower();
            try
            {
                if (extension == OfficeExtensions.PPT || extension == OfficeExtensions.PPTX)
                {
                    ModuleManager.Container.GetExportedValue<IOfficeOperate>().OpenOfficeFile(dialog.FileName);
                }
                else
                {
                    ModuleManager.Container.GetExportedValue<IOfficeDocumentService>().OpenOffice(dialog.FileName);
                }
            }
            catch (Exception exception) when (exception is FileFormatException || exception is COMException)
            {
                // The deck could not be read through Office: the message the import gives when Office is missing.
                Log.Error(exception);
                ServiceManager.DialogService.Show(Lang.Get("OpenOfficeFileError"), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
            }
        }
    }
}
