/*
 * Finds one MCU device by VID, PID and interface key, opens it, and reads 64-byte packets in a
 * background loop. Packets that start with 0xfa carry a 16-bit code that selects either touch data
 * for the left or right board or a button press on either side. Touch records are converted to
 * normalized coordinates with IDs offset by 256 and raised as Touch events. The shared Instance is
 * started with Start and stopped with Stop, and both tolerate repeated calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Sytazo.Mcu;
using Microsoft.Win32.SafeHandles;
using Sytazo.Windows.Native.Win32;
using Sytazo.Windows;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class MCUConnector
    {
        public static MCUConnector Instance { get; } = new MCUConnector();

        private FileStream _fileStream;
        private const int PackageLength = 64;

        /// <summary>
        /// 触摸点ID偏移量
        /// </summary>
        public const int TouchPointIDOffset = 256;

        private bool _working;

        public event EventHandler LeftButtonClick;

        public event EventHandler RightButtonClick;

        public event EventHandler<TouchEventArgs> Touch;

        public bool Start()
        {
            if (_working)
            {
                // 已经启动
                return true;
            }
            // The flag is set only once the device is open, so a failed lookup lets later calls
            // try again.
            const uint GenericWrite = 0x40000000;
            const uint GenericRead = 0x80000000;

            // SingleOrDefault throws if more than one device matches. It returns null if none
            // match, and Start then returns false.
            var option = McuHunter.FindAll().SingleOrDefault(x => x.Vid == 0x1FF7 && x.Pid == 0x0F50 && x.Key.IndexOf("mi_00&col03", StringComparison.OrdinalIgnoreCase) > -1);
            if (option == null)
            {
                return false;
            }
            // The SafeFileHandle owns the raw handle, so disposing the FileStream in Stop also
            // closes the device.
            var safeFileHandle = new SafeFileHandle(Kernel32.CreateFile(option.DeviceName, GenericRead | GenericWrite, FileShareMode.Read | FileShareMode.Write, IntPtr.Zero, FileCreationDisposition.OpenExisting, 0, IntPtr.Zero), true);
            if (safeFileHandle.IsInvalid)
            {
                return false;
            }

            _fileStream = new FileStream(safeFileHandle, FileAccess.ReadWrite);
            // _working has to be true before DoWork, because the read loop runs only while it is
            // set.
            _working = true;
            DoWork();
            return true;
        }

        private void DoWork()
        {
            // The loop keeps the stream it started with. The catch compares it to _fileStream, so
            // a failing old loop doesn't stop a stream opened by a later Start.
            var stream = _fileStream;
            Task.Run(async () =>
            {
                var package = new byte[PackageLength];
                int offset = 0;
                try
                {
                    while (_working)
                    {
                        // Reads can return partial data. Bytes accumulate at offset until a full
                        // 64-byte packet is present, and only then is it parsed.
                        var count = await stream.ReadAsync(package, offset, PackageLength - offset);
                        offset += count;
                        if (offset == PackageLength)
                        {
                            ProcessPackage(package);
                            offset = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failed read ends the loop; Stop clears the flag so Start can open the device again.
                    if (_fileStream == stream)
                    {
                        Stop();
                    }
                }
            });
        }

        public void Stop()
        {
            // Repeated calls do nothing. The read loop ends once it sees _working false, or when
            // its read throws.
            if (_working)
            {
                _working = false;
                _fileStream?.Dispose();
                _fileStream = null;
            }
        }

        /// <summary>
        /// 处理通讯数据
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        private bool ProcessPackage(byte[] package)
        {
            var packageHead = package[0];
            if (packageHead == 0xfa)
            {
                // Bytes 1–2 are read in machine byte order, which is little-endian on x86/x64
                // Windows. Bytes 00 01 therefore give 0x0100, a left-board touch.
                var HeadCode = BitConverter.ToInt16(package, 1);
                switch (HeadCode)
                {
                    case 0x0100:  // 左屏触摸
                        OnTouch(package, TouchRegion.LeftBoard);
                        return true;
                    case 0x0200: // 右屏触摸
                        OnTouch(package, TouchRegion.RightBoard);
                        return true;
                    case 0x0101: //  左屏按键中断 
                        OnLeftButton();
                        return true;
                    case 0x0201: //  右屏按键中断 
                        OnRightButton();
                        return true;
                }
            }
            // Other head bytes or codes are ignored. DoWork doesn't use the return value.
            return false;
        }

        /// <summary>
        /// 处理触摸
        /// </summary>
        /// <param name="data"></param>
        /// <param name="region"></param>
        private void OnTouch(byte[] data, TouchRegion region)
        {
            var list = new List<TouchData>();

            // The array is pinned so the address used by PtrToStructure stays valid. Six 10-byte
            // records start at offsets 3, 13, …, 53, and the last one ends at byte 62. An ID of
            // 0xff marks an empty slot.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            int index = 3;
            for (int i = 0; i < 6; i++)
            {
                var touch = (TouchData)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(data, index), typeof(TouchData));
                if (touch.ID != 0xff)
                {
                    list.Add(touch);
                }
                index += 10;
            }

            handle.Free();

            foreach (var item in list)
            {
                // 转换成0-1范围内的double
                double realX2 = item.X / 32767d;
                double realY2 = item.Y / 32767d;

                ushort w = (ushort)(item.W / 8);
                ushort h = (ushort)(item.H / 8);

                // The 256 offset keeps these IDs apart from inputs below 256, which
                // BlackboardFilter treats as main-screen input.
                Touch?.Invoke(this, new TouchEventArgs(realX2, realY2, w, h, region, item.ID + TouchPointIDOffset, item.Status));
            }

        }

        private void OnLeftButton()
        {
            LeftButtonClick?.Invoke(this, null);
        }

        private void OnRightButton()
        {
            RightButtonClick?.Invoke(this, null);
        }
    }
}
