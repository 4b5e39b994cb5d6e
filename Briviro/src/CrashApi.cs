/*
 * Bridge to a native crash library. InitSDK registers a dump folder, the app identity and a
 * callback. When the library calls back, Crashed raises BriviroService.OnCrashed with an empty
 * list, then joins the strings that handlers added, using a dashed separator line.
 */
using System;
using System.Runtime.InteropServices;

namespace Briviro
{
    internal class CrashApi
    {
        /// <summary>
        /// Kept in a static field so the delegate passed to native code stays reachable and is not
        /// collected while the library may still call it.
        /// </summary>
        internal static DumpCallback BriviroDumpCallback;

        [DllImport(@"CrashSDK.dll", EntryPoint = "InitSDK", CharSet = CharSet.Unicode)]
        public static extern bool InitSDK(string dumpDir, AppInfo appInfo, DumpCallback callback);

        internal static string Crashed()
        {
            var eventArgs = new CrashEventArgs();
            BriviroService.OnCrashed(eventArgs);
            return string.Join(Separator, eventArgs.CrashInfoList);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AppInfo
        {
            /// <summary>
            /// Each string is marshaled into a fixed 64-character inline buffer; longer values are
            /// cut to fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string AppKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DeviceID;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate string DumpCallback();
        private static readonly string Separator;

        static CrashApi()
        {
            Separator = Environment.NewLine + "-----------------------------------" + Environment.NewLine;
            BriviroDumpCallback = Crashed;
        }
    }
}
