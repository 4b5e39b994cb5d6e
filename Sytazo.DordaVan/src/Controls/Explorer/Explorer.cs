/*
 * Event-argument types that carry a clicked file, a set of selected file names or a recorded
 * operation from the explorer control to its handlers. The plain EventArgs types take all their
 * data through the constructor, while the routed types take only the routed event and source and
 * are filled through their public setters afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Sytazo.DordaVan.Explorer;

namespace Sytazo.DordaVan.Controls.Explorer
{
    public class ClickedEventArgs : EventArgs
    {
        public string FileName
        {
            get;
            set;
        }

        public FileType FileType
        {
            get;
            set;
        }

        public ClickedEventArgs(string fileName, FileType fileType)
        {
            FileName = fileName;
            this.FileType = fileType;
        }
    }

    public class SelectedFilesChangedEventArgs : EventArgs
    {
        public string[] FileNames { get; set; }

        /// <summary>
        /// Keeps the array reference as passed, so later changes to that array show through
        /// FileNames.
        /// </summary>
        public SelectedFilesChangedEventArgs(string[] fileNames)
        {
            FileNames = fileNames;
        }
    }

    public class OperationRecordedEventArgs : EventArgs
    {
        public OperationRecord OperationRecord
        {
            get;
            set;
        }

        public OperationRecordedEventArgs(OperationRecord operationRecord)
        {
            OperationRecord = operationRecord;
        }
    }

    public class OperationRecordedRoutedEventArgs : RoutedEventArgs
    {
        public OperationRecord OperationRecord { get; set; }

        /// <summary>
        /// The base constructor sets RoutedEvent and Source; OperationRecord stays null until
        /// assigned.
        /// </summary>
        public OperationRecordedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    public class SelectedRoutedEventArgs : RoutedEventArgs
    {
        public string FileName { get; set; }

        /// <summary>
        /// FileName stays null until set after construction.
        /// </summary>
        public SelectedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

}
