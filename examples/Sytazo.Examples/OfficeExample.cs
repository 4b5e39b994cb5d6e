/*
 * Answers two commands. "detect" reports the office suite and presentation program found on the
 * machine. "pptx" unpacks a presentation package into a temporary folder and reads its XML parts
 * directly. For each slide it prints the pictures and media, each resolved through the slide's
 * relationship file to the target it points at.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytazo.EasiNote.Office.PowerPointAnalyser;
using Sytazo.Office.Util;

namespace Sytazo.Examples
{
    /// <summary>
    /// Sytazo.Office and the Office plug-in (Sytazo.EasiNote.Office): Office and WPS detection from the registry, and what a PowerPoint
    /// package holds, read without Office (the deck import reads embedded media this way).
    /// </summary>
    internal static class OfficeExample
    {
        public static int Run(string[] args)
        {
            // Only the first argument picks the command; with no arguments the default usage
            // branch runs and returns 2.
            switch (args.FirstOrDefault())
            {
                case "detect":
                    string version;
                    Console.WriteLine("Office: " + (OfficeVerification.IsInstall(out version) ? version : "not installed"));
                    Console.WriteLine("WPS presentation: " + (OfficeVerification.IsInstallWpsPpt() ? "installed" : "not installed"));
                    return 0;
                // The "pptx" form needs exactly three arguments, and the temp folder is made
                // absolute before it is used.
                case "pptx" when args.Length == 3:
                    return Pptx(args[1], Path.GetFullPath(args[2]));
                default:
                    Console.WriteLine("usage: office detect | office pptx <deck.pptx> <temp folder>");
                    return 2;
            }
        }

        private static int Pptx(string deck, string tempFolder)
        {
            // If unpacking fails, nothing is read and the exit code is 1.
            if (!ZipFileHelper.IsUnpackPptSuccess(deck, tempFolder))
            {
                Console.WriteLine("could not unpack " + deck);
                return 1;
            }

            // The paths are built as the deck import builds them.
            string root = string.Format("{0}\\{1}", tempFolder, Path.GetFileNameWithoutExtension(deck));
            // The version comes from the package's docProps/app.xml part.
            Console.WriteLine("version: " + OpenXmlAnalysis.ReadPowerPointVersion(root + "\\docProps\\app.xml"));
            // Slides are probed from slide1.xml upwards, and the loop ends at the first number
            // with no file, so a gap in the numbering ends the listing.
            for (int n = 1; File.Exists(string.Format("{0}\\ppt\\slides\\slide{1}.xml", root, n)); n++)
            {
                string slide = string.Format("{0}\\ppt\\slides\\slide{1}.xml", root, n);
                // The rels map takes a relationship id to its target, and both pictures and media
                // are resolved through it.
                Dictionary<string, string> rels = OpenXmlAnalysis.ReadSlideRels(string.Format("{0}\\ppt\\slides\\_rels\\slide{1}.xml.rels", root, n));
                foreach (var picture in OpenXmlAnalysis.ReadSlidePictures(slide))
                {
                    // A picture's value is a relationship id, and the lookup throws if the rels
                    // file lacks that id.
                    Console.WriteLine("slide {0} picture {1}: {2}", n, picture.Key, rels[picture.Value]);
                }

                foreach (var media in OpenXmlAnalysis.ReadSlideMedias(slide))
                {
                    // A media value holds four '*'-separated fields, and a value
                    // "1*rId3*rId4*clip" prints as a video named "clip" with target rels["rId3"]
                    // and picture rels["rId4"]; any first field other than "1" prints as audio.
                    string[] fields = media.Value.Split('*');
                    Console.WriteLine("slide {0} {1} {2} \"{3}\": {4} (picture {5})", n, fields[0] == "1" ? "video" : "audio", media.Key,
                        fields[3], rels[fields[1]], rels[fields[2]]);
                }
            }

            return 0;
        }
    }
}
