/*
 * Reads a media file's duration from the Windows Shell's extended properties, returning
 * TimeSpan.Zero when the file is not found or any step throws.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Shell32;
namespace Sytazo.Paint
{
    public class ShellApi
    {
        public static TimeSpan GetMediaDuration(string path)
        {
            Shell shell = null;
            Shell32.Folder objFolder = null;
            try
            {
                Type objShellType = Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"));
                shell = (Shell)Activator.CreateInstance(objShellType);
                // A directory the shell cannot open leaves objFolder null, so the loop throws and
                // the catch returns Zero.
                objFolder = shell.NameSpace(Path.GetDirectoryName(path));

                foreach (FolderItem2 item in objFolder.Items())
                {
                    if (Path.GetFileName(item.Path) == Path.GetFileName(path))
                    {
                        // The property counts 100-nanosecond ticks, and integer division drops the
                        // fraction: 1,234,567,890 / 10,000,000 gives 123 seconds.
                        return TimeSpan.FromSeconds(Convert.ToInt64(item.ExtendedProperty("System.Media.Duration")) / 10000000);
                    }
                }
            }
            catch (Exception)
            {
                return TimeSpan.Zero;
            }
            finally
            {
                // Released in finally, so both COM objects are freed on every return path.
                if (objFolder != null) Marshal.ReleaseComObject(objFolder);
                if (shell != null) Marshal.ReleaseComObject(shell);
            }
            return TimeSpan.Zero;

        }
    }
}
