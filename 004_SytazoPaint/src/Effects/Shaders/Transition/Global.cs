/*
 * Builds pack URIs for resources compiled into this assembly. The assembly's short name is looked
 * up once and then cached.
 */
using System;
using System.Text;
using System.Reflection;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    internal static class Global
    {
        public static Uri MakePackUri(string relativeFile)
        {
            var uriString = new StringBuilder();
            uriString.Append("pack://application:,,,");
            uriString.Append("/" + AssemblyShortName + ";component/Framework_/" + relativeFile);
            return new Uri(uriString.ToString(), UriKind.RelativeOrAbsolute);
        }

        private static string _assemblyShortName;
        private static string AssemblyShortName
        {
            get
            {
                if (_assemblyShortName == null)
                {
                    var assembly = typeof(Global).Assembly;

                    // Pull out the short name.
                    _assemblyShortName = assembly.ToString().Split(',')[0];
                }

                return _assemblyShortName;
            }
        }
    }
}
