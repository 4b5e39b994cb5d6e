using System;
using System.IO;

namespace Sytazo.Diagnostics.SystemInfo
{
    /// <summary>
    /// computer,driver information
    /// </summary>
    public class Driver
    {
        /// <summary>
        /// gets the available free space on a drive
        /// </summary>
        public long GetDiskAvailableFreeSpace(string driveDirectoryName)
        {
            // 0 is returned when the drive is invalid, not ready or inaccessible,
            // since all exceptions are swallowed.
            long diskAvailableFreeSpace = 0;
            try
            {
                DriveInfo driveInfo = new DriveInfo(driveDirectoryName);
                diskAvailableFreeSpace = driveInfo.AvailableFreeSpace;
            }
            catch (Exception)
            {

            }
            return diskAvailableFreeSpace;
        }

        /// <summary>
        /// gets the total size of storage space on a drive.
        /// </summary>
        public long GetDiskTotalSpace(string driveDirectoryName)
        {
            // Any failure leaves long.MaxValue, so callers cannot tell it from a real size without
            // checking for that value.
            long diskTotalSpace = long.MaxValue;
            try
            {
                DriveInfo driveInfo = new DriveInfo(driveDirectoryName);
                diskTotalSpace = driveInfo.TotalSize;
            }
            catch (Exception)
            {

            }
            return diskTotalSpace;
        }

    }
}
