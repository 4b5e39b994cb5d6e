/*
 * Class-level attribute that keeps the extensions passed to it and returns that same array from
 * FileExtensions.
 */
using System;

namespace Sytazo.Paint.Features.Elements.Images;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SupportedFilesAttribute : Attribute
{
    private readonly string[] _fileExtensions;

    public SupportedFilesAttribute(params string[] fileExtensions)
    {
        _fileExtensions = fileExtensions;
    }

    public string[] FileExtensions => _fileExtensions;
}
