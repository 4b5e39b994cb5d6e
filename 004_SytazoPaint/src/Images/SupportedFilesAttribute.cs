/*
 * Attribute for classes that lists the file extensions they handle, kept as given.
 */
using System;

namespace Sytazo.Paint.Images
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedFilesAttribute : Attribute
    {
        public SupportedFilesAttribute(params string[] fileExtensions)
        {
            FileExtensions = fileExtensions;
        }

        public string[] FileExtensions { get; }
    }
}
