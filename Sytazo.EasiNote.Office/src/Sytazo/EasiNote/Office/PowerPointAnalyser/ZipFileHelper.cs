/*
 * Unpacks a .pptx in two steps. It copies the file to <directory>\<name>.zip, then extracts that
 * archive with SharpZipLib into <directory>\<name>. IsUnpackPptSuccess extracts only after the
 * copy succeeds, and an exception inside either step's try block becomes false. Entries whose
 * resolved path falls outside the extraction folder are skipped.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    public  class ZipFileHelper
    {
        /// <summary>
        /// 转换ppt到Zip格式并且解压
        /// </summary>
        /// <param name="pptPath"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static bool IsUnpackPptSuccess(string pptPath, string directory)
        {
            // && short-circuits, so a failed copy skips extraction. E.g. C:\a\Deck.pptx with
            // D:\tmp gives D:\tmp\Deck.zip and files under D:\tmp\Deck.
            return ConvertPPTFileToZipFile(pptPath, directory) && UnpackFiles(pptPath, directory);
        }

        /// <summary>
        /// 解包文件
        /// </summary>
        /// <param name="pptPath">路径</param>
        /// <param name="directory">解压缩的目录</param>
        /// <returns></returns>
        private static bool UnpackFiles(string pptPath, string directory)
        {
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            string fileName = Path.GetFileNameWithoutExtension(pptPath);
            // Opened before the try, so a missing or locked zip throws to the caller instead of
            // returning false; the finally closes the stream on every path after this.
            ZipInputStream s = new ZipInputStream(File.OpenRead(string.Format(@"{0}\{1}.zip", directory, fileName)));
            try
            {
                // From here on, directory names the extraction root, which sits beside the zip.
                directory = directory + "\\" + fileName;
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Names such as ..\..\x resolve outside the root and are skipped unwritten.
                    if (!IsInsideDirectory(directory, Path.Combine(directory, theEntry.Name)))
                    {
                        continue;
                    }
                    string directoryPath = Path.GetDirectoryName(theEntry.Name);
                    string fileNameStr = Path.GetFileName(theEntry.Name);
                    // Folder parts of a name are created first; a pure folder entry has an empty
                    // file name and creates only the folder.
                    if (!string.Equals(directoryPath, string.Empty))
                    {
                        Directory.CreateDirectory(directory + "\\" + directoryPath);
                    }
                    if (!string.Equals(fileNameStr, string.Empty))
                    {
                        using FileStream streamWriter = File.Create(Path.Combine(directory, theEntry.Name));
                        // Read returns only the current entry's bytes and 0 at its end, so each
                        // loop writes exactly one entry's file.
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
               return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                s.Close();
            }
        }

        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            // The trailing separator stops a sibling such as D:\tmp\Deck2 from matching
            // D:\tmp\Deck by prefix; case is ignored, as with Windows paths.
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 根据Ppt文件生成对应的临时zip
        /// </summary>
        /// <param name="pptPath"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
        private static bool ConvertPPTFileToZipFile(string pptPath, string directory)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                string fileName = Path.GetFileNameWithoutExtension(pptPath);
                var newFileName = string.Format(@"{0}\{1}.zip", directory, fileName);
                // A .pptx is already a zip package, so a byte copy is enough; an existing zip of
                // the same name is overwritten.
                File.Copy(pptPath, newFileName, true);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
