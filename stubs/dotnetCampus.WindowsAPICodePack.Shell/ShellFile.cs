// Host stand-in for the shell files and shell properties of the dotnetCampus.WindowsAPICodePack.Shell
// package (not served), which read a file's media properties (duration, frame size) through the Windows
// shell. The shell is not rebuilt: ShellObject.IsPlatformSupported is false, as on a system without the
// shell's property system, so callers take their own other way; opening a shell file throws.
using System;
using dotnetCampus.WindowsAPICodePack.Shell.PropertySystem;

namespace dotnetCampus.WindowsAPICodePack.Shell
{
    public partial class ShellObject
    {
        /// <summary>Whether the shell's property system is there: not here.</summary>
        public static bool IsPlatformSupported => false;
    }

    /// <summary>
    /// A file of the shell, with its properties.
    /// </summary>
    public class ShellFile : IDisposable
    {
        private ShellFile()
        {
        }

        public static ShellFile FromFilePath(string path)
        {
            throw new PlatformNotSupportedException("The shell's property system is not available.");
        }

        public ShellProperties Properties { get; } = new ShellProperties();

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The properties of a shell object, by the system's property names.
    /// </summary>
    public class ShellProperties
    {
        public PropertySystem System { get; } = new PropertySystem();

        public class PropertySystem
        {
            public PropertySystemMedia Media { get; } = new PropertySystemMedia();

            public PropertySystemVideo Video { get; } = new PropertySystemVideo();
        }

        public class PropertySystemMedia
        {
            /// <summary>The length, in 100-nanosecond units.</summary>
            public ShellProperty<ulong?> Duration { get; } = new ShellProperty<ulong?>();
        }

        public class PropertySystemVideo
        {
            public ShellProperty<uint?> FrameWidth { get; } = new ShellProperty<uint?>();

            public ShellProperty<uint?> FrameHeight { get; } = new ShellProperty<uint?>();
        }
    }
}

namespace dotnetCampus.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>
    /// One property of a shell object; null where the file has none.
    /// </summary>
    public class ShellProperty<T>
    {
        public T Value { get; internal set; }
    }
}
