/*
 * Value pair that links a file's original path to the path it is saved under.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public struct PathMap
    {
        public string OriginalPath;
        public string SavePath;

        public PathMap(string originalPath, string savePath)
        {
            OriginalPath = originalPath;
            SavePath = savePath;
        }
    }
}
