/*
 * Reads fixed 64-byte reports from the blackboard's USB controller and raises events for touches
 * and for two buttons. Start locates the device, opens it and launches a background read loop.
 * Each complete report goes to ProcessPackage, which dispatches by report type. OnTouch unpacks up
 * to six contacts into TouchEventArgs. Events fire on the thread that finished the read, so
 * subscribers move work to the UI thread themselves, as FourSidesInfraredBlackboardInputDataSource
 * does.
 */
using Sytazo.Mcu;
using Sytazo.Windows.Native;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public class MCUConnector
    {
        private FileStream _fileStream;
        private const int PackageLength = 64;
        /// <summary>
        /// Added to every hardware contact id, keeping blackboard ids apart from the lower ids that
        /// BlackboardFilter treats as main-screen input.
        /// </summary>
        public const int TouchPointIDOffset = 256;
        public event EventHandler LeftButtonClick; 
        public event EventHandler RightButtonClick; 
        public event EventHandler<TouchEventArgs> Touch;

        public MCUConnector()
        {
            // Registers itself for debug injection; a connector constructed later replaces it
            // there.
            DebugInputConnector.Add(this);
        }

        public bool Start(MCUVersion version)
        {
            const uint GENERIC_READ = 0x80000000;
            const uint GENERIC_WRITE = 0x40000000;
            var pid = version == MCUVersion.V2 ? 3920 : 3878;
            // SingleOrDefault gives null when nothing matches, which is reported as false, and
            // throws if more than one device matches.
            var mcu = McuHunter.FindAll().SingleOrDefault(x => x.Vid == 8183 && x.Pid == pid && 
            (x.Key.IndexOf("mi_00&col03", StringComparison.OrdinalIgnoreCase) > -1));
            if(mcu == null)
            {
                return false;
            }
            var h = Kernel32.CreateFile(mcu.DeviceName, GENERIC_READ | GENERIC_WRITE, FileShareMode.Read
               | FileShareMode.Write, IntPtr.Zero, FileCreationDisposition.OPEN_EXISTING, 0, IntPtr.Zero);
            SafeFileHandle shFile = new SafeFileHandle(h, true);
            // An invalid handle is reported as false, and no stream or read loop is created.
            if(shFile.IsInvalid)
            {
                return false;
            }
            _fileStream = new FileStream(shFile, FileAccess.ReadWrite);
            DoWork();
            return true;
        }

        /// <summary>
        /// The read loop runs until a read fails, as when the controller is unplugged. Each report is
        /// handled on the pool thread that completes the read.
        /// </summary>
        private void DoWork()
        {
            Task.Run(async () =>
            {
                FileStream fileStream = _fileStream;
                if (fileStream == null)
                {
                    return;
                }
                byte[] package = new byte[PackageLength];
                // A read may return fewer bytes than asked for. Offset accumulates them until a
                // whole 64-byte report is ready, then resets to zero.
                int offset = 0;
                try
                {
                    while (true)
                    {
                        var n = await fileStream.ReadAsync(package, offset, PackageLength - offset).ConfigureAwait(true);
                        offset += n;
                        if (offset == PackageLength)
                        {
                            ProcessPackage(package);
                            offset = 0;
                        }
                    }
                }
                catch (IOException ex)
                {
                    System.Diagnostics.Trace.WriteLine("MCU read loop stopped: " + ex);
                }
                finally
                {
                    fileStream.Dispose();
                }
            });
        }

        private bool ProcessPackage(byte[] package)
        {
            // A report starts with 0xFA, and bytes 1 and 2 hold the report type in the machine's
            // byte order. Unknown types and other first bytes are ignored.
            if (package[0] == 0xFA)
            {
                var reportType = BitConverter.ToInt16(package, 1);
                switch (reportType)
                {
                    case 0x100:
                        OnTouch(package, TouchRegion.LeftBoard);
                        return true;
                    case 0x200:
                        OnTouch(package, TouchRegion.RightBoard);
                        return true;
                    case 0x101:
                        OnLeftButton();
                        return true;
                    case 0x201:
                        OnRightButton();
                        return true;
                }
            }
            return false;
        }

        private void OnTouch(byte[] data, TouchRegion region)
        {
            List<TouchData> touchData = new List<TouchData>();
            // The report is pinned so each structure can be read straight from its bytes. It is
            // unpinned before any event is raised.
            GCHandle pinnedArray = GCHandle.Alloc(data, GCHandleType.Pinned);
            // Six contact slots, ten bytes apart, start at byte 3: offsets 3, 13, 23, 33, 43 and
            // 53. A slot whose ID is 255 is empty and skipped.
            var offset = 3;
            for (int i = 0; i < 6; ++i)
            {
                TouchData tp = (TouchData)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(data, offset), typeof(TouchData));
                if (tp.ID != 255)
                {
                    touchData.Add(tp);
                }
                ++offset;
                offset += 9;
            }
            pinnedArray.Free();
            foreach (var t in touchData)
            {
                // Dividing by 32767 scales the coordinates to about 0..1; for example, raw X 16383
                // gives 0.49998. Width and height are divided by 8.
                double x = t.X / 32767.0;
                double y = t.Y / 32767.0;
                ushort w = (ushort)(t.W / 8);
                ushort h = (ushort)(t.H / 8);
                Touch?.Invoke(this, new TouchEventArgs(x, y, w, h, region, t.ID + TouchPointIDOffset, (TouchStatus)t.Status));
            }
        }

        internal void FakeInput(TouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        private void OnLeftButton()
        {
            LeftButtonClick?.Invoke(this, EventArgs.Empty);
        }

        private void OnRightButton()
        {
            RightButtonClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
