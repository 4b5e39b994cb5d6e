/*
 * Event data whose list starts empty, so crash handlers can append text without a null check.
 */
using System.Collections.Generic;

namespace Briviro
{
    public class CrashEventArgs:System.EventArgs
    {
        public List<string> CrashInfoList { get; set; }

        public CrashEventArgs()
        {
            CrashInfoList = new List<string>();
        }
    }
}
