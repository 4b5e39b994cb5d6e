/*
 * Maps a root item group id to a localized group title. It compares the value's string form
 * against fixed id lists and looks up a Lang key for the match. Unknown ids give an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Sytazo.IO;
using Sytazo.Windows.Localization;

namespace Sytazo.DordaVan.Explorer
{
    public class RootItemGroupIdToGroupTitleConverter : IValueConverter
    {
        /// <summary>
        /// The value is compared as text, so both the integer -10 and the string "-10" match this
        /// group.
        /// </summary>
        private readonly string[] _myFileIds = {"-10"};
        private readonly string[] _systemFolderIds = {"-5"};
        private readonly string[] _diskIds = {"1"};
        private readonly string[] _usbIds = {"5"};
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value makes ToString throw; that exception, like any failure in the lookup,
            // is logged and yields an empty title.
            try
            {
                if (_myFileIds.Contains(value.ToString())) return Lang.Get("Lang.EasiExplorer.GroupName.MyFile");
                if (_systemFolderIds.Contains(value.ToString())) return Lang.Get("Lang.EasiExplorer.GroupName.SystemFolder");
                if (_diskIds.Contains(value.ToString())) return Lang.Get("Lang.EasiExplorer.GroupName.LocalFile");
                if (_usbIds.Contains(value.ToString())) return Lang.Get("Lang.EasiExplorer.GroupName.Usb");
                return string.Empty;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
