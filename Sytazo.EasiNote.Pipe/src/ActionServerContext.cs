/*
 * State the action handlers share: which whiteboard identifier is in front, and when each
 * whiteboard that completed a handshake was started.
 */
using System;
using System.Collections.Generic;
using Sytazo.EasiNote.Pipe.Core;

namespace Sytazo.EasiNote.Pipe
{
    internal class ActionServerContext
    {
        public Dictionary<string, DateTime> AppStartTimeDict { get; private set; }

        // 处于前台的白板软件的唯一标识，如果为 Empty ，则没有白板软件处于前台激活状态
        public string ActiviteApp { get; set; }

        public ActionServerContext()
        {
            ActiviteApp = String.Empty;
            AppStartTimeDict = new Dictionary<string, DateTime>();
        }
    }
}
