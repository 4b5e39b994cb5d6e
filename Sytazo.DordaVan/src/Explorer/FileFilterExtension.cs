/*
 * Builds a fixed set of FileFilter objects, each holding extension patterns for one file category
 * or a mix of categories, and lets callers look one up by its EasiFilterType. The static field
 * initializers create each filter with only its Type. The static constructor then fills Patterns,
 * first from the semicolon-separated strings and then by taking unions of the base filters to form
 * the combined ones. Finally it registers all fifteen filters in a list that GetFileFilter
 * searches.
 */
using System.Linq;
using System.Collections.Generic;

namespace Sytazo.DordaVan.Explorer
{
    public static class FileFilterExtension
    {
        /// <summary>
        /// Raw pattern lists separated by semicolons; GetFilterExtension turns each one into bare
        /// extensions that keep their leading dot.
        /// </summary>
        private const string ImageFilterString = "*.png;*.bmp;*.jpeg;*.jpg;*.gif;*.svg";
        private const string AudioFilterString = "*.mp3;*.wav;*.wma;*.ogg;*.aac";
        private const string VideoFilterString = "*.rm;*.rmvb;*.wmv;*.avi;*.mp4;*.3gp;*.mkv;*.flv;*.swf;*.mov";
        private const string EnbFilterString = "*.enbx;*.enb";
        private const string PptFilterString = "*.pptx;*.ppt";
        private const string DocFilterString = "*.doc;*.docx";
        private const string XlsFilterString = "*.xls;*.xlsx";
        private const string PdfFilterString = "*.pdf";

        /// <summary>
        /// Only the Type is set here; Patterns stays unset until the static constructor runs, which
        /// the runtime does before any member of this class is first used.
        /// </summary>
        public static readonly FileFilter ImageFilter = new FileFilter
        {
            Type = EasiFilterType.Image
        };

        public static readonly FileFilter AudioFilter = new FileFilter
        {
            Type = EasiFilterType.Audio
        };

        public static readonly FileFilter VideoFilter = new FileFilter
        {
            Type = EasiFilterType.Video
        };

        public static readonly FileFilter EnbFilter = new FileFilter
        {
            Type = EasiFilterType.Enb
        };

        public static readonly FileFilter PptFilter = new FileFilter
        {
            Type = EasiFilterType.Ppt
        };

        public static readonly FileFilter PdfFilter = new FileFilter
        {
            Type = EasiFilterType.Pdf
        };

        public static readonly FileFilter DocFilter = new FileFilter
        {
            Type = EasiFilterType.Doc
        };

        public static readonly FileFilter XlsFilter = new FileFilter
        {
            Type = EasiFilterType.Xls
        };

        public static readonly FileFilter AudioVideoFilter = new FileFilter
        {
            Type = EasiFilterType.AudioVideo
        };

        public static readonly FileFilter MediaFilter = new FileFilter
        {
            Type = EasiFilterType.Media
        };

        public static readonly FileFilter EditingFileFilter = new FileFilter
        {
            Type = EasiFilterType.EditingFile
        };

        public static readonly FileFilter DisplayFileFilter = new FileFilter
        {
            Type = EasiFilterType.DisplayFile
        };

        public static readonly FileFilter InnerBoardFileFilter = new FileFilter
        {
            Type = EasiFilterType.InnerBoardFile
        };

        public static readonly FileFilter EditingAllFilter = new FileFilter
        {
            Type = EasiFilterType.EditingAll
        };

        public static readonly FileFilter DisplayAllFilter = new FileFilter
        {
            Type = EasiFilterType.DisplayAll
        };

        /// <summary>
        /// Search list for GetFileFilter, filled once in the static constructor.
        /// </summary>
        private static readonly List<FileFilter> Filters;

        static FileFilterExtension()
        {
            ImageFilter.Patterns = GetFilterExtension(ImageFilterString);
            AudioFilter.Patterns = GetFilterExtension(AudioFilterString);
            VideoFilter.Patterns = GetFilterExtension(VideoFilterString);
            EnbFilter.Patterns = GetFilterExtension(EnbFilterString);
            PptFilter.Patterns = GetFilterExtension(PptFilterString);
            DocFilter.Patterns = GetFilterExtension(DocFilterString);
            XlsFilter.Patterns = GetFilterExtension(XlsFilterString);
            PdfFilter.Patterns = GetFilterExtension(PdfFilterString);

            // The combined filters read Patterns from earlier ones, so these lines must follow the
            // base assignments and keep their own order: AudioVideo before Media, and EditingFile
            // before DisplayFile and EditingAll. Union drops duplicates and keeps first-seen
            // order, so AudioVideo lists the audio extensions first and then the video ones.
            AudioVideoFilter.Patterns = AudioFilter.Patterns.Union(VideoFilter.Patterns).ToArray();
            MediaFilter.Patterns = AudioVideoFilter.Patterns.Union(ImageFilter.Patterns).ToArray();
            EditingFileFilter.Patterns = DocFilter.Patterns.Union(XlsFilter.Patterns).Union(PdfFilter.Patterns).Union(PptFilter.Patterns).ToArray();
            DisplayFileFilter.Patterns = EditingFileFilter.Patterns.Union(EnbFilter.Patterns).ToArray();
            EditingAllFilter.Patterns = EditingFileFilter.Patterns.Union(ImageFilter.Patterns).Union(AudioVideoFilter.Patterns).ToArray();
            DisplayAllFilter.Patterns = DisplayFileFilter.Patterns.Union(ImageFilter.Patterns).Union(AudioVideoFilter.Patterns).ToArray();
            InnerBoardFileFilter.Patterns = DocFilter.Patterns.Union(XlsFilter.Patterns).Union(PdfFilter.Patterns).ToArray();

            // Every filter created above is added exactly once, so each type matches a single
            // entry in GetFileFilter.
            Filters = new List<FileFilter>();
            Filters.Add(ImageFilter);
            Filters.Add(AudioFilter);
            Filters.Add(VideoFilter);
            Filters.Add(EnbFilter);
            Filters.Add(PptFilter);
            Filters.Add(DocFilter);
            Filters.Add(XlsFilter);
            Filters.Add(PdfFilter);
            Filters.Add(AudioVideoFilter);
            Filters.Add(EditingFileFilter);
            Filters.Add(DisplayFileFilter);
            Filters.Add(EditingAllFilter);
            Filters.Add(DisplayAllFilter);
            Filters.Add(MediaFilter);
            Filters.Add(InnerBoardFileFilter);
        }

        /// <summary>
        /// Returns null for null input; otherwise it yields one entry per semicolon-separated
        /// piece.
        /// </summary>
        private static string[] GetFilterExtension(string filter)
        {
            if (filter == null) return null;

            // Example: "*.png;*.bmp" splits into "*.png" and "*.bmp", which become ".png" and
            // ".bmp" after trimming whitespace and the leading asterisk.
            return filter.Split(';').Select(s => s.Trim().TrimStart('*')).ToArray();
        }

        public static FileFilter GetFileFilter(EasiFilterType type)
        {
            // First throws InvalidOperationException when no registered filter has the requested
            // type.
            return Filters.First(filter => filter.Type == type);
        }
    }
}
