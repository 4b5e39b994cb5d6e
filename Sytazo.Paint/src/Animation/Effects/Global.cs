/*
 * Turns a path relative to this assembly into a pack URI for a compiled resource. The shader
 * effects use it to load their .ps shaders and texture images.
 */
using System;
using System.Text;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Animation.Effects
{
    internal static class Global
    {
        public static Uri MakePackUri(string relativeFile)
        {
            var sb = new StringBuilder();
            sb.Append("pack://application:,,,");
            sb.Append($"/{AssemblyShortName};component/{relativeFile}");

            return new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
        }
        

        private static string? assemblyShortName;

        private static string AssemblyShortName
        {
            get
            {
                if (assemblyShortName == null)
                {
                    // The assembly's display name starts with its simple name, then a comma and
                    // version details. The part before the first comma is computed on first read
                    // and cached.
                    assemblyShortName = typeof(Global).Assembly.ToString().Split(',')[0];
                }

                return assemblyShortName;
            }
        }
    }
}
