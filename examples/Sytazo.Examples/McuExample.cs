using System;
using Sytazo.Mcu;

namespace Sytazo.Examples
{
    /// <summary>mcu [model name...]: the generation-8 tier of each name, and the USB HID devices present.</summary>
    internal static class McuExample
    {
        public static int Run(string[] args)
        {
            foreach (var name in args)
                Console.WriteLine($"{name}: {Generation8Helper.GetGeneration8ProductModel(name)}");
            var devices = McuHunter.FindAll();
            Console.WriteLine($"{devices.Count} HID devices");
            foreach (var device in devices)
                Console.WriteLine($"{device}{(Generation8Helper.IsGeneration8Device(device) ? " (generation 8)" : "")}: {device.DeviceName}");
            return 0;
        }
    }
}
